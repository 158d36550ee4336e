/*
 * Wraps an int bit mask that classifies buildings by role, with one bit per category and named
 * filters that OR several bits together. Every operation returns a new instance, so the static
 * filters are not changed by With or Without. Callers combine filters with With and Without, test
 * them with Contains or Equals, and can pass a filter wherever an int is expected through the
 * implicit conversion. FilterBits and Filters list the single bits and the named combinations for
 * code that walks them.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class BuildingFilter
{
	/// <summary>
	/// Bits 0 to 19 are categories; the sign bit is reserved for UNKNOWN_BIT.
	/// </summary>
	private int mask;
	
	private BuildingFilter(int mask) {
		this.mask = mask;
	}

	public static readonly BuildingFilter NONE                   = new BuildingFilter(0);
	/// <summary>
	/// ANY sets every bit from 0 to 30 but not the sign bit, so it does not include UNKNOWN_BIT.
	/// </summary>
	public static readonly BuildingFilter ANY                    = new BuildingFilter(Int32.MaxValue);
	
	/// <summary>
	/// Int32.MinValue is the sign bit alone, so any mask holding it is negative.
	/// </summary>
	public static readonly BuildingFilter UNKNOWN_BIT            = new BuildingFilter(Int32.MinValue);
	public static readonly BuildingFilter WALL_BIT               = new BuildingFilter((1<<0));
	public static readonly BuildingFilter HOME_BASE_BIT          = new BuildingFilter((1<<1));
	public static readonly BuildingFilter ARMY_BIT               = new BuildingFilter((1<<2));
	public static readonly BuildingFilter RESOURCE_BIT           = new BuildingFilter((1<<3));
	public static readonly BuildingFilter DEFENCE_GROUND_BIT     = new BuildingFilter((1<<4));
	public static readonly BuildingFilter DEFENCE_AIR_BIT        = new BuildingFilter((1<<5));
	public static readonly BuildingFilter TRAP_BIT               = new BuildingFilter((1<<6));
	public static readonly BuildingFilter LIGHTHOUSE_BIT         = new BuildingFilter((1<<7));
	public static readonly BuildingFilter OBSTACLE_BIT           = new BuildingFilter((1<<8));
	public static readonly BuildingFilter SHOOTER_BIT            = new BuildingFilter((1<<9));
	public static readonly BuildingFilter SPAWNER_BIT            = new BuildingFilter((1<<10));
	public static readonly BuildingFilter DISTRACTION_BIT        = new BuildingFilter((1<<11));
	public static readonly BuildingFilter BUILDER_BIT            = new BuildingFilter((1<<12));
	public static readonly BuildingFilter ALLIANCE_CAVE_BIT      = new BuildingFilter((1<<13));
	public static readonly BuildingFilter SHIP_BIT               = new BuildingFilter((1<<14));
	public static readonly BuildingFilter TAVERN_BIT             = new BuildingFilter((1<<15));
	public static readonly BuildingFilter VOODOO_HUT_BIT         = new BuildingFilter((1<<16));
	public static readonly BuildingFilter SHRINE_BIT             = new BuildingFilter((1<<17));
	public static readonly BuildingFilter FOUNDRY_BIT            = new BuildingFilter((1<<18));
	public static readonly BuildingFilter CAMP_BIT            = new BuildingFilter((1<<19));
	
	/// <summary>
	/// Static fields initialize in textual order, so a combined filter must come after the filters
	/// it reads; moving it above its inputs makes With run on null and throw. Several categories
	/// also carry ARMY_BIT, e.g. BUILDER is 4096 | 4 = 4100.
	/// </summary>
	public static readonly BuildingFilter WALL					= WALL_BIT;
	public static readonly BuildingFilter HOME_BASE				= HOME_BASE_BIT;
	public static readonly BuildingFilter ARMY					= ARMY_BIT;
	public static readonly BuildingFilter RESOURCE				= RESOURCE_BIT;
	public static readonly BuildingFilter DEFENCE_GROUND 		= DEFENCE_GROUND_BIT;
	public static readonly BuildingFilter DEFENCE_AIR			= DEFENCE_AIR_BIT;
	public static readonly BuildingFilter DEFENCE_GROUND_AIR    = DEFENCE_AIR.With(DEFENCE_GROUND);
	public static readonly BuildingFilter TRAP					= TRAP_BIT;
	public static readonly BuildingFilter LIGHTHOUSE			= LIGHTHOUSE_BIT;
	public static readonly BuildingFilter OBSTACLE				= OBSTACLE_BIT;
	public static readonly BuildingFilter SHOOTER			    = SHOOTER_BIT;
	public static readonly BuildingFilter SHOOTER_DEFENCE_GROUND= SHOOTER.With(DEFENCE_GROUND);
	public static readonly BuildingFilter SHOOTER_DEFENCE_AIR   = SHOOTER.With(DEFENCE_AIR);
	public static readonly BuildingFilter SHOOTER_DEFENCE_GROUND_AIR = SHOOTER.With(DEFENCE_GROUND_AIR);
	public static readonly BuildingFilter SPAWNER			    = SPAWNER_BIT;
	public static readonly BuildingFilter SPAWNER_DEFENCE_GROUND= SPAWNER.With(DEFENCE_GROUND);
	public static readonly BuildingFilter SPAWNER_DEFENCE_AIR   = SPAWNER.With(DEFENCE_AIR);
	public static readonly BuildingFilter SPAWNER_DEFENCE_GROUND_AIR = SPAWNER.With(DEFENCE_GROUND_AIR);
	public static readonly BuildingFilter DISTRACTION		    = DISTRACTION_BIT;
	public static readonly BuildingFilter BUILDER		        = BUILDER_BIT.With(ARMY_BIT);
	public static readonly BuildingFilter ALLIANCE_CAVE		    = ALLIANCE_CAVE_BIT.With(ARMY_BIT);
	public static readonly BuildingFilter SHIP                  = SHIP_BIT;
	public static readonly BuildingFilter TAVERN                = TAVERN_BIT.With(ARMY_BIT);
	public static readonly BuildingFilter VOODOO_HUT            = VOODOO_HUT_BIT.With(ARMY_BIT);
	public static readonly BuildingFilter SHRINE                = SHRINE_BIT.With(ARMY_BIT);
	public static readonly BuildingFilter FOUNDRY               = FOUNDRY_BIT.With(ARMY_BIT);
	public static readonly BuildingFilter CAMP                  = CAMP_BIT.With(ARMY_BIT);

	/// <summary>
	/// Listed in bit order, so index i holds the filter for bit i.
	/// </summary>
	public static readonly BuildingFilter[] FilterBits = new BuildingFilter[] {
		WALL_BIT,
		HOME_BASE_BIT,
		ARMY_BIT,
		RESOURCE_BIT,
		DEFENCE_GROUND_BIT,
		DEFENCE_AIR_BIT,
		TRAP_BIT,
		LIGHTHOUSE_BIT,
		OBSTACLE_BIT,
		SHOOTER_BIT,
		SPAWNER_BIT,
		DISTRACTION_BIT,
		BUILDER_BIT,
		ALLIANCE_CAVE_BIT,
		SHIP_BIT,
		TAVERN_BIT,
        VOODOO_HUT_BIT,
        SHRINE_BIT,
		FOUNDRY_BIT,
		CAMP_BIT,
	};

	/// <summary>
	/// Named filters, including combined ones, so one entry here can span several entries of
	/// FilterBits.
	/// </summary>
	public static readonly BuildingFilter[] Filters = new BuildingFilter[] {
		WALL,
		HOME_BASE,
		ARMY,
		RESOURCE,
		DEFENCE_GROUND,
		DEFENCE_AIR,
		DEFENCE_GROUND_AIR,
		TRAP,
		LIGHTHOUSE,
		OBSTACLE,
		SHOOTER,
		SHOOTER_DEFENCE_GROUND,
		SHOOTER_DEFENCE_AIR,
		SHOOTER_DEFENCE_GROUND_AIR,
		SPAWNER,
		SPAWNER_DEFENCE_GROUND,
		SPAWNER_DEFENCE_AIR,
		SPAWNER_DEFENCE_GROUND_AIR,
		DISTRACTION,
		BUILDER,
		ALLIANCE_CAVE,
		SHIP,
		TAVERN,
		VOODOO_HUT,
		SHRINE,
		FOUNDRY,
        CAMP,
	};
	
	public int Mask { get { return mask; } }
	
	public bool IsValidRange()
	{
		return IsValidRangeMask(mask);
	}
	
	/// <summary>
	/// Returns the union of both masks; e.g. SHOOTER (512) With DEFENCE_GROUND (16) gives 528.
	/// </summary>
	public BuildingFilter With(BuildingFilter filterBits)
	{
		return new BuildingFilter(mask | filterBits.mask);
	}
	
	public BuildingFilter With(int maskBits)
	{
		return new BuildingFilter(mask | maskBits);
	}
	
	/// <summary>
	/// Clears every bit set in the argument and keeps the rest; e.g. 528 Without DEFENCE_GROUND
	/// gives 512.
	/// </summary>
	public BuildingFilter Without(BuildingFilter filterBits)
	{
		return new BuildingFilter(mask & ~filterBits.mask);
	}
	
	public BuildingFilter Without(int maskBits)
	{
		return new BuildingFilter(mask & ~maskBits);
	}
	
	/// <summary>
	/// True when the masks share at least one bit; a shared sign bit alone gives a negative result
	/// and so counts as false.
	/// </summary>
	public bool Contains(BuildingFilter filterBits)
	{
		return (mask & filterBits.mask) > 0;
	}
	
	public bool Contains(int maskBits)
	{
		return (mask & maskBits) > 0;
	}
	
	/// <summary>
	/// Overloads rather than overrides Equals: true when every bit of filterMask is set here, so
	/// BUILDER (4100) Equals 4 is true, ARMY (4) Equals 4100 is false, and any filter Equals 0.
	/// </summary>
	public bool Equals(int filterMask)
	{
		return ( mask & filterMask ) == filterMask;
	}

	public static bool IsValidRangeMask(int mask)
	{
		// Accepts a positive mask that is not exactly ANY; 0, Int32.MaxValue and any negative
		// value fail, while WALL (1) passes. ANY, NONE and UNKNOWN_BIT are read as ints through
		// the implicit conversion.
		return mask != ANY && mask > NONE && ( mask & UNKNOWN_BIT ) == 0;
	}


	/// <summary>
	/// Lets a filter stand in for an int; a null filter throws NullReferenceException.
	/// </summary>
	public static implicit operator int(BuildingFilter filter)
	{
		return filter.mask;
	}

	/// <summary>
	/// Wraps any int without checks, including negative values; IsValidRange tests the result.
	/// </summary>
	public static explicit operator BuildingFilter(int mask)
	{
		return new BuildingFilter(mask);
	}
}
