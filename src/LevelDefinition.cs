/*
 * Asset pairing a level name, environment, character art and screenshot with its level segments;
 * CharacterArt exposes the serialized field read-only.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Level_", menuName = "Level Definition", order = 1)]
public class LevelDefinition : ScriptableObject
{
	public string levelName;

	public DWTD4.Environment environment;

	[SerializeField]
	private CharacterArt characterArt;
	public CharacterArt CharacterArt
	{
		get
		{
			return characterArt;
		}
	}

	public LevelSegment[] levels;

	public LevelSegment level;
	public Sprite screenshotSprite;
}
