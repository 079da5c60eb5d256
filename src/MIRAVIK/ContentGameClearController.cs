/*
 * Adds no members, so the game-clear content behaves exactly as its ContentController base.
 */
using DRATERIA;
using UnityEngine;

namespace MIRAVIK
{
	public class ContentGameClearController : ContentController
	{
	}
}
