// The mouse button that sends selected crew (OptionsManager's options.sendCrew).
public enum SendCrewOptions { LEFTMOUSE, RIGHTMOUSE }
