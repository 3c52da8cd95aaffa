public class TechTree
{
	public static int MAX_LEVEL = GameData.TECH_LEVEL_MAX;
}
