/*
 * Declares an empty BaseService class with no members.
 */
using System.Collections.Concurrent;
using UnityEngine;

namespace Easy.Network
{
	public class BaseService
	{
	}
}
