// The global database: lander, hubs, extractors, techcenter, armory, uplink, infirmary, barricade, monolith, game and skirmish settings.
public class DBGlobal : DBSystem
{
}
