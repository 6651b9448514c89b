// Which buildings and technologies the tech tree offers (_TechAvailable).
public class DBTechAvailability : DBSystem
{
}
