/*
 * Three upgrade choices with explicit values: don't 0, choose 1, force 2.
 */
using UnityEngine;

namespace Common.Ver
{
	public enum UpgradeState
	{
		DONT_UPGRADE = 0,
		CHOOSE_UPGRADE = 1,
		FORCE_UPGRADE = 2,
	}
}
