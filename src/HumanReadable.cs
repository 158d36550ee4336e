/*
 * Formats an int by inserting the thinSpace separator before each group of three digits from the
 * right, for up to eight digits; larger values are returned without separators.
 */
using UnityEngine;

/// <summary>
/// Humanreadable intvalues with dotseperated values.
/// </summary>
public class HumanReadable : MonoBehaviour {
	
	private static string thinSpace = "}";
	
	/// <summary>
	/// Strings the of int.
	/// </summary>
	/// <param name='value'>
	/// integer value
	/// </param>
	public static string StringOfInt(int value){
		
			// Values below 1000, including every negative value, need no separator.
			if( value < 1000){
				return value.ToString();
			}
	
            string valStr = value.ToString();
			if(value < 10000){
                return valStr.Substring(0, 1) + thinSpace + valStr.Substring(1);
			}
			if( value < 100000){
				return valStr.Substring(0, 2) + thinSpace + valStr.Substring(2);
			}
			if(value < 1000000){
                return valStr.Substring(0, 3) + thinSpace + valStr.Substring(3);
			}
			
			if( value < 10000000){
				// Seven digits split as 1+3+3, for example 1234567 becomes "1", separator, "234",
				// separator, "567".
				return valStr.Substring(0, 1) + thinSpace + valStr.Substring(1, 3) + thinSpace + valStr.Substring(4);
			}
			if( value < 100000000){
                return valStr.Substring(0, 2) + thinSpace + valStr.Substring(2, 3) + thinSpace + valStr.Substring(5);
			}
			
			return valStr;
        
    }

}
