/*
 * Three cache modes with explicit values 0 to 2: none, temporary, always.
 */
using UnityEngine;

namespace Common.Res
{
	public enum ABCacheType
	{
        NO_CACHE = 0,
		TEMP_CACHE = 1,
        ALWAYS_CACHE = 2,
	}
}
