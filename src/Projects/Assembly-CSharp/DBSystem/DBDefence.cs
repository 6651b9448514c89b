// The defence database: turret levels, special upgrades (minigun, mortar, prisma, teleport, mines, repair drone) and superweapons.
public class DBDefence : DBSystem
{
}
