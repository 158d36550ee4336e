/// <summary>
/// Holds a category ID, a filter ID and a type ID, none of which can change after construction, and
/// -1 (Any) leaves a field unconstrained. Categories 1 and 2 are reported by IsBuilding and
/// IsAgent, and DefaultPriorityTargetAny is a shared instance with all three fields set to Any.
/// </summary>
public class PriorityTarget {    
    public const int Any        = -1;
    public const int Building   = 1;
    public const int Agent      = 2;
    
    int categoryID = Any;
    int filterID   = Any;
    int typeID     = Any;

    public PriorityTarget(int categoryID, int filterID, int typeID) {
        this.categoryID = categoryID;
        this.filterID   = filterID;
        this.typeID     = typeID;
    }
    
    public static PriorityTarget DefaultPriorityTargetAny = new PriorityTarget(Any, Any, Any);
    
    public bool IsBuilding {
        get { return categoryID == Building; }
    }
    
    public bool IsAgent {
        get { return categoryID == Agent; }
    }
    
    public int CategoryID {
        get { return categoryID; }
    }

    public int FilterID {
        get { return filterID; }
    }

    public int TypeID {
        get { return typeID; }
    }
}
