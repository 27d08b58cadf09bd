/*
 * Seven states with implicit values, from BOOT at 0 to ERROR at 6.
 */
using UnityEngine;

namespace Common.Ver
{
	public enum VerState
	{
		BOOT,
		WAITING,
		PROCESSING,
		QUERY_VERSION,
		UPGRADING,
		DONE,
		ERROR
	}
}
