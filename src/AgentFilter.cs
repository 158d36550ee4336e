using System;
using UnityEngine;


/// <summary>
/// This class is an alternative to C# enum masks. To create an AgentFilter, simply compose bit constants
/// like this: AgentFilter someFilter = AgentFilter.GROUND_BIT.With(AgentFilter.EXPLODING_BIT);
/// </summary>
public class AgentFilter {

	// A mask with all bits set to zero
	public static readonly AgentFilter NONE = new AgentFilter(0);

	// A mask with all bits but the sign bit set to one
	public static readonly AgentFilter 	ANY = new AgentFilter(0x7FFFFFFF);

	// Marks an UNKNOWNBIT
	public static readonly AgentFilter UNKNOWN_BIT 	= new AgentFilter(unchecked((int)0x80000000));

	/// <summary>
	/// Bits 7 to 13 are unused; HERO sits at bit 14.
	/// </summary>
	public static readonly AgentFilter GROUND_BIT		= new AgentFilter(0x01 << 0);
	public static readonly AgentFilter AIRBORNE_BIT		= new AgentFilter(0x01 << 1);
	public static readonly AgentFilter MELEE_BIT		= new AgentFilter(0x01 << 2);
	public static readonly AgentFilter RANGED_BIT		= new AgentFilter(0x01 << 3);
	public static readonly AgentFilter EXPLODING_BIT	= new AgentFilter(0x01 << 4);
	public static readonly AgentFilter WORKER_BIT		= new AgentFilter(0x01 << 5);
    public static readonly AgentFilter PROJECTILE_BIT	= new AgentFilter(0x01 << 6);
	public static readonly AgentFilter HERO_BIT	        = new AgentFilter(0x01 << 14);	// Hero
 
            
	/// <summary>
	/// Statics start in textual order, so the single bits above must stay declared before these
	/// combinations that read them.
	/// </summary>
	public static readonly AgentFilter GROUND_MELEE 	= MELEE_BIT.With(GROUND_BIT);
	public static readonly AgentFilter AIRBORNE_MELEE 	= MELEE_BIT.With(AIRBORNE_BIT);
	public static readonly AgentFilter GROUND_RANGED	= RANGED_BIT.With(GROUND_BIT);
	public static readonly AgentFilter AIRBORNE_RANGED 	= RANGED_BIT.With(AIRBORNE_BIT);
	public static readonly AgentFilter GROUND_EXPLODING	= EXPLODING_BIT.With(GROUND_BIT);
	public static readonly AgentFilter AIRBORNE_EXPLODING = EXPLODING_BIT.With(AIRBORNE_BIT);
	public static readonly AgentFilter WORKER			= WORKER_BIT;
	public static readonly AgentFilter PROJECTILE		= PROJECTILE_BIT;
    public static readonly AgentFilter HERO		        = HERO_BIT;
	
	/// <summary>
	/// Lists each single bit in order, e.g. for iterating or decoding a mask.
	/// </summary>
	public static readonly AgentFilter[] FilterBits = new AgentFilter[]
	{
		GROUND_BIT, AIRBORNE_BIT, MELEE_BIT, RANGED_BIT, EXPLODING_BIT, WORKER_BIT, PROJECTILE_BIT, HERO_BIT
	};
	
	/// <summary>
	/// The predefined unit categories; GROUND_MELEE is mask 5 (bits 0 and 2).
	/// </summary>
	public static readonly AgentFilter[] Filters = new AgentFilter[]
	{
		GROUND_MELEE, AIRBORNE_MELEE, GROUND_RANGED, AIRBORNE_RANGED, GROUND_EXPLODING, AIRBORNE_EXPLODING, WORKER, PROJECTILE, HERO
	};

	public int Mask { get { return this.mask; } }
	
	/// <summary>
	/// Indicate wheter a mask is valid for range calculation
	/// </summary>
	/// <returns><c>true</c> if this instance is valid for range calculation; otherwise, <c>false</c>.</returns>
	public bool IsValidRange() {
		return IsValidRangeMask(this.mask);
	}
	
	/// <summary>
	/// Sets bits
	/// </summary>
	/// <returns><c>new AgentFilter</c></returns>
	/// <param name="filterBits">Filterbits.</param>
	public AgentFilter With(AgentFilter filterBits) {
		// Instances are immutable; With and Without always return a new filter.
		return new AgentFilter(this.mask | filterBits.mask);
	}
	
	/// <summary>
	/// Unsets bits
	/// </summary>
	/// <returns><c>new AgentFilter</c></returns>
	/// <param name="filterBits">Filterbits.</param>
	public AgentFilter Without(AgentFilter filterBits) {
		return new AgentFilter(this.mask & ~filterBits.mask);
	}
	
	/// <summary>
	/// Sets bits
	/// </summary>
	/// <returns><c>new AgentFilter</c></returns>
	/// <param name="maskBits">Filterbits.</param>
	public AgentFilter With(int maskBits) {
		return new AgentFilter(this.mask | maskBits);
	}
	
	/// <summary>
	/// Unsets bits
	/// </summary>
	/// <returns><c>new AgentFilter</c></returns>
	/// <param name="maskBits">Filterbits.</param>
	public AgentFilter Without(int maskBits) {
		return new AgentFilter(this.mask & ~maskBits);
	}
	
	/// <summary>
	/// Tests if the specified filter constant allows filtering by this mask. If there is at least one bit both filter constant as the mask are set, true is returned, false otherwise.
	/// </summary>
	/// <returns><c>true</c>, if range mask applicable was matches with this, <c>false</c> otherwise.</returns>
	/// <param name="filterBits">Filterbits.</param>
	public bool Contains(AgentFilter filterBits) {

		// Because of the > 0 test, a mask whose only shared bit is the sign bit (UNKNOWN_BIT)
		// returns false.
		return (this.mask & filterBits.mask) > 0;
	}
	
	/// <summary>
	/// Tests if the specified filter constant allows filtering by this mask. If there is at least one bit both filter constant as the mask are set, true is returned, false otherwise.
	/// </summary>
	/// <returns><c>true</c>, if range mask applicable was matches with this, <c>false</c> otherwise.</returns>
	/// <param name="maskBits">Filterbits.</param>
	public bool Contains(int maskBits) {

		return (this.mask & maskBits) > 0;
	}
	
	/// <summary>
	/// Tests if the current filter object holds at least all bits of the compared filter object.
	/// </summary>
	/// <returns><c>true</c> if all bits of the filter mask are set, <c>false</c> otherwise.</returns>
	public bool Equals(int filterMask) {
		// Despite the name this is a subset test: true when every bit of filterMask is also set
		// here, so a zero argument always matches.
		return (this.mask & filterMask) == filterMask;
	}
	
	/// <summary>
	/// Indicate wheter a mask is valid for range calculation
	/// </summary>
	/// <returns><c>true</c> if mask is valid for range calculation; otherwise, <c>false</c>.</returns>
	public static bool IsValidRangeMask(int mask) {
		// A mask is valid only if it is positive, has no sign bit and is not every low bit; NONE
		// and ANY both fail.
		return
			    mask != ANY.mask // Don't allow 'everything'
			    && mask > NONE.mask // Only if there is something set
		        && (mask & UNKNOWN_BIT.mask) == 0; // Don't allow unknown maks
	}
	
	/// <summary>
	/// Perform an implicit conversion from <see cref="AgentFilter"/> to <see cref="System.Int32"/>.
	/// Syntactic sugar
	/// </summary>
	/// <param name='filter'>
	/// filter
	/// </param>
	public static implicit operator int(AgentFilter filter) {
		// A null filter throws here on access of mask.
		return filter.mask;
	}
	
	// Explicit bitmasking. Only used for debugging purposes!
	public static explicit operator AgentFilter(int mask) {
		return new AgentFilter(mask);
	}
	
	// Local variables
	private int mask;
	
	// Constructor
	private AgentFilter(int mask) {
		this.mask = mask;
	}
}
