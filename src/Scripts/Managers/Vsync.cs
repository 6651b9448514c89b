// Vertical sync choices of the options (options.vsync is QualitySettings.vSyncCount: 0 off, 1 every frame, 2 every second frame).
public enum Vsync
{
	DONTSYNC = 0,
	FULLSYNC = 1,
	HALFSYNC = 2
}
