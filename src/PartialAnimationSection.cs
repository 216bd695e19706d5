/*
 * Four animation sections; END_ENUM, at value 4, equals the count of real sections before it.
 */
using UnityEngine;

public enum PartialAnimationSection
{
	Top1,
	Top2,
	Bottom1,
	Bottom2,
	END_ENUM,
}
