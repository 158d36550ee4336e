/*
 * A message that passes the fixed type string "test" to its base.
 */
using System;
public class MessageTest : MessageBase {
   public static string Type = "test";
   public MessageTest() : base(Type) {
   }
}
