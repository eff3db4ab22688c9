/*
 * Serializable record of the player's progress, which UserSettingsManager stores in PlayerPrefs as
 * JSON. Progress is kept as string ids, each list starts empty rather than null, and
 * CompletedTutorials starts as four false entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserSettings
{
    public List<string> UnlockedBooks = new List<string>();
    public List<string> UnlockedAchievements = new List<string>();
    public List<string> UnlockedParticles = new List<string>();
    public List<string> UnlockedBackgrounds = new List<string>();
    public List<string> UnlockedPages = new List<string>();
    public List<string> UnlockedFilters = new List<string>();
    public string LastBookSelected;
    public bool FirstTimeUserExperience;
    
    public List<string> ScannedPages = new List<string>();
    public List<string> CharactersInteracted = new List<string>();

    public bool CompletedAddFirsCharactertutorial;
    public bool CompletedAddSecondCharacterTutorial;
    public bool CompletedAddBackgroundTutorial;
    public bool CompletedAddEffectTutorial;

    public bool[] CompletedTutorials = new bool[4];

    public bool InitialDownloadComplete;
}
