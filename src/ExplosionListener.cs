/// <summary>
/// Anything an explosion hurts: tanks, barrels and breakable walls.
/// </summary>
public interface ExplosionListener
{
	void ExplosionDamage(int damage);
}
