/*
 * Asset for one sketchbook: the stars needed, its levels, sprite and colours. StarsEarned is an
 * auto-property, so Unity doesn't serialize it.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Sketchbook_", menuName = "Sketchbook Definition", order = 1)]
public class SketchbookDefinition : ScriptableObject
{
    public int starsRequired;
    [SerializeField, HideInInspector] LevelDefinition[] levelDefinitions;
    public Sprite sprite;

    public int StarsEarned { get; set; }
    public List<LevelSegment> levelSegments = new List<LevelSegment>();
    public Color bgColor = Color.white;
    public Color shadowColor = Color.white;
    public Color frameColor = Color.white;
}
