// The campaign's missions: order, lock and thumbnail.
public class DBCampaign : DBSystem
{
}
