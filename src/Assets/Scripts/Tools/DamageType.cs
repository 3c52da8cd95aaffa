public class DamageType
{
	public const int PHYSIC = UnitConfig.DAMAGE_PHYSIC;
	public const int MAGIC = UnitConfig.DAMAGE_MAGIC;
}
