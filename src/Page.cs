/*
 * Holds the left and right page textures for one journal mission.
 */
using System;
using UnityEngine;

[Serializable]
public class Page
{
    public Texture leftPage;
    public Texture rightPage;
}
