using UnityEngine;

/// <summary>
///  !!!!!!!WARNING!!!!!!!
///  You MUST not change the order or add elements in the middle of this enum.
/// </summary>
public enum SymbolValue
{
	None,

	Low1,
	Low2,
	Low3,
	Low4,
	Low5,
	Low6,
	Low7,

	Mid1,
	Mid2,
	Mid3,
	Mid4,
	Mid5,
	Mid6,
	Mid7,

	Hi_Wild,
	Hi_Bonus,
	Hi_Scatter,

	Xp_Star,
	Hi_Expanding_Scatter,
	Hi_Expanding_Wild,

	/// <summary>
	/// Hi_Special1 is 21 but Hi_Special2 is 24. Two symbols sit between them, so the specials
	/// aren't contiguous.
	/// </summary>
	Hi_Special1,
	Tournament_Symbol,
	Jackpot_Symbol,
	Hi_Special2,
	Hi_Special3,
	Hi_Special4,
	Hi_Special5,
	Hi_Special6,
	Hi_Special7,
	Hi_Special8,
	Hi_Special9,
	Hi_Special10,
	Hi_Special11,
	Hi_Special12,
	Hi_Special13,
	Hi_Special14,
	
	// Adding new elements here is absolutely allowed.
	// They must be added to the end of this enumeration though.
	END_ENUM
}
