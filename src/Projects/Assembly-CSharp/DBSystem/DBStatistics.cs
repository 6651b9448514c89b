// Running statistics (dead crew).
public class DBStatistics : DBSystem
{
}
