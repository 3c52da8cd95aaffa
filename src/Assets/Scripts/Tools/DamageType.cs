/// <summary>
/// Exposes the unit config's magic damage constant under a shorter name.
/// </summary>
public class DamageType
{
    public const int MAGIC = UnitConfig.DAMAGE_MAGIC;
}
