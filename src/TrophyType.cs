// The trophies a finished mine can earn, by kind: stars in the map's mines, the world gates opened, flawless and special mines.
public enum TrophyType { Classic, Quest, Special }
