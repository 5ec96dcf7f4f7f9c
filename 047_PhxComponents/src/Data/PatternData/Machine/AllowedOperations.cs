/*
 * Names machine operations by fixed integer codes. Codes 0 to 3 pair a side with a bed. Codes 4 to
 * 51 combine a side, a Current, Leading or Following position, a bed, Weave or KnitIn, and a
 * Deliver, Receive or Knit step. Codes 52 to 55 add WithQ weave variants, and 56 and 57 close with
 * same-type and other-type operations.
 */
namespace Phx.Components.Data.PatternData.Machine;

public enum AllowedOperations
{
  Left_Front = 0,
  Right_Front = 1,
  Left_Rear = 2,
  Right_Rear = 3,
  /// <summary>
  /// From here to 51 the codes come in runs of three, one for each of Deliver, Receive and Knit.
  /// For example, 4, 5 and 6 are the right current front weave triple, so the step is (code - 4)
  /// mod 3, and 51 gives 47 mod 3 = 2, Knit.
  /// </summary>
  Right_Current_Front_Weave_Deliver = 4,
  Right_Current_Front_Weave_Receive = 5,
  Right_Current_Front_Weave_Knit = 6,
  Right_Current_Rear_KnitIn_Deliver = 7,
  Right_Current_Rear_KnitIn_Receive = 8,
  Right_Current_Rear_KnitIn_Knit = 9,
  Right_Current_Rear_Weave_Deliver = 10,
  Right_Current_Rear_Weave_Receive = 11,
  Right_Current_Rear_Weave_Knit = 12,
  Right_Current_Front_KnitIn_Deliver = 13,
  Right_Current_Front_KnitIn_Receive = 14,
  Right_Current_Front_KnitIn_Knit = 15,
  Left_Current_Front_Weave_Deliver = 16,
  Left_Current_Front_Weave_Receive = 17,
  Left_Current_Front_Weave_Knit = 18,
  Left_Current_Rear_KnitIn_Deliver = 19,
  Left_Current_Rear_KnitIn_Receive = 20,
  Left_Current_Rear_KnitIn_Knit = 21,
  Left_Current_Rear_Weave_Deliver = 22,
  Left_Current_Rear_Weave_Receive = 23,
  Left_Current_Rear_Weave_Knit = 24,
  Left_Current_Front_KnitIn_Deliver = 25,
  Left_Current_Front_KnitIn_Receive = 26,
  Left_Current_Front_KnitIn_Knit = 27,
  /// <summary>
  /// Leading codes exist only with Weave and Following codes only with KnitIn, while Current codes
  /// cover both.
  /// </summary>
  Right_Leading_Front_Weave_Deliver = 28,
  Right_Leading_Front_Weave_Receive = 29,
  Right_Leading_Front_Weave_Knit = 30,
  Right_Leading_Rear_Weave_Deliver = 31,
  Right_Leading_Rear_Weave_Receive = 32,
  Right_Leading_Rear_Weave_Knit = 33,
  Left_Leading_Front_Weave_Deliver = 34,
  Left_Leading_Front_Weave_Receive = 35,
  Left_Leading_Front_Weave_Knit = 36,
  Left_Leading_Rear_Weave_Deliver = 37,
  Left_Leading_Rear_Weave_Receive = 38,
  Left_Leading_Rear_Weave_Knit = 39,
  Right_Following_Rear_KnitIn_Deliver = 40,
  Right_Following_Rear_KnitIn_Receive = 41,
  Right_Following_Rear_KnitIn_Knit = 42,
  Right_Following_Front_KnitIn_Deliver = 43,
  Right_Following_Front_KnitIn_Receive = 44,
  Right_Following_Front_KnitIn_Knit = 45,
  Left_Following_Rear_KnitIn_Deliver = 46,
  Left_Following_Rear_KnitIn_Receive = 47,
  Left_Following_Rear_KnitIn_Knit = 48,
  Left_Following_Front_KnitIn_Deliver = 49,
  Left_Following_Front_KnitIn_Receive = 50,
  Left_Following_Front_KnitIn_Knit = 51,
  Left_Front_Weave_WithQ = 52,
  Right_Front_Weave_WithQ = 53,
  Left_Rear_Weave_WithQ = 54,
  Right_Rear_Weave_WithQ = 55,
  Operate_Same_Type = 56,
  Operate_Other_Type = 57
}
