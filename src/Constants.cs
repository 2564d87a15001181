/*
 * Maps a fixed set of integer ids to numbers. An id that is neither listed nor inside the quality
 * range throws ArgumentOutOfRangeException. The int-returning helpers all go through GetInt64 and
 * cast, and GetDouble widens the same value.
 */
using System;

namespace App
{
    /// <summary>
    /// The numbers the program looks up by id: enum members, indexes, sizes and format codes.
    /// </summary>
    internal static class Constants
    {
        internal static long GetInt64(int id)
        {
            // Ids that share a value are grouped on one case list, so a new id goes on the list of
            // the value it needs.
            switch (id)
            {
                case 784: case 788: case 792: case 816: case 824: case 860: case 920: case 928: case 936:
                case 952: case 1116: case 5052: case 5060: case 5128: case 5132: case 5136: case 5148:
                case 5152: case 5160: case 5164: case 5168: case 5196: case 5200: case 5204: case 5208:
                case 5216: case 5224: case 5232: case 5240: case 5256: case 5468:
                    return 0;
                case 804: case 828: case 924: case 1108: case 5064: case 5100: case 5104: case 5180:
                case 5188: case 5252: case 5464:
                    return 1;
                case 832: case 5144: return 2;
                case 836: return 3;
                case 840: case 5140: case 5480: return 4;
                case 844: return 5;
                case 848: case 5484: return 6;
                case 852: return 7;
                case 856: return 8;
                case 820: return 9;
                case 808: return 10;
                case 5472: return 16;
                case 5228: case 5236: case 5244: case 5248: return 46;
                case 5504: return 60;
                case 812: return 63;
                case 5172: case 5212: return 100;
                case 5056: return 128;
                case 796: return 1024;
                case 5156: return 65536;
                case 5220: return 1000000000;
                case 992: case 1040: return 17;
                case 980: case 1028: case 1072: case 1104: return 18;
                case 976: case 1024: case 1068: return 22;
                case 988: case 1036: case 1080: return 36;
                case 984: case 1032: case 1076: return 43;
                case 968: case 1012: case 1060: case 1092: return 140;
                case 956: case 1004: return 141;
                case 972: case 1020: case 1064: case 1096: return 171;
                case 964: case 1016: case 1052: return 172;
                case 1000: case 1048: case 1088: case 1100: return 250;
                case 960: case 1008: case 1056: return 251;
            }
            // QualityOption.Order: ids 1168 to 1264 in steps of 4 give 1 to 25.
            if (id >= 1168 && id <= 1264 && id % 4 == 0)
            {
                // For example, 1168 gives (1168 - 1164) / 4 = 1, and 1264 gives 25. An id in range
                // that is not a multiple of 4, such as 1170, falls through and throws.
                return (id - 1164) / 4;
            }
            throw new ArgumentOutOfRangeException(nameof(id));
        }

        /// <summary>
        /// The cast cannot overflow for any id here, since the largest value, 1000000000, fits in
        /// an int.
        /// </summary>
        internal static int GetInt32(int id) => (int)GetInt64(id);

        internal static int Get(int id) => (int)GetInt64(id);

        internal static int Value(int id) => (int)GetInt64(id);

        /// <summary>
        /// Only whole numbers come back, widened to double.
        /// </summary>
        internal static double GetDouble(int id) => GetInt64(id);
    }
}
