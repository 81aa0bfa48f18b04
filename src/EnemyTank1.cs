/*
 * Adds nothing to BaseEnemyTank; it only gives that type its own name.
 */
using UnityEngine;

public class EnemyTank1 : BaseEnemyTank
{
}
