/*
 * Serves fixed text entries that are kept as UTF-8 bytes in one shared buffer and turned into
 * strings only when first asked for. The byte array EncodedBytes holds the text, and the 2566-slot
 * StringCache keeps each decoded string. This class never assigns EncodedBytes. Accessors
 * CachedString0 to CachedString373 check their slot and, when it is null, call Decode with a fixed
 * offset and length; Decode converts that byte range and stores the result in the slot before
 * returning it. Every other accessor, the named methods and get-only properties included, only
 * reads its slot, so it returns null until something assigns that slot. EncodedBytes must
 * therefore be set before the first decoding call that finds its slot empty.
 */
using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Resources
{
    /// <summary>
    /// Every member declared in this class is static, so these layout and character-set settings
    /// have no instance fields to arrange. They do not affect how the strings are produced; Decode
    /// always uses UTF-8.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        #region Decoding
        /// <summary>
        /// Source bytes for Decode. This class never assigns the field, so it stays null until
        /// other code in the assembly sets it. While it is null, the first call to any of
        /// CachedString0 to CachedString373 with an empty slot throws ArgumentNullException from
        /// Encoding.GetString and caches nothing. Replacing the array later has no effect on slots
        /// that already hold a string, because those are returned without reading the buffer again.
        /// </summary>
        internal static byte[] EncodedBytes;
        /// <summary>
        /// Holds 2566 slots (indices 0 to 2565). Every accessor has its own, except where a key is
        /// written through one accessor and read through another: the writer reads the reader's
        /// slot. A null slot means "not decoded yet". Any non-null value placed here is returned as is, without reading
        /// EncodedBytes.
        /// </summary>
        internal static string[] StringCache = new string[2566];
        /// <summary>
        /// Turns one byte range of EncodedBytes into a string and files it under index. The index
        /// only selects the cache slot and is never used to locate bytes, so each caller must pass
        /// a matching offset and length. For example, CachedString1 passes index 1, offset 84 and
        /// length 29: bytes 84 to 112 are decoded and the result goes into StringCache[1]. No lock
        /// is taken. Two threads that both find a slot null each decode and store, and the later
        /// store replaces the earlier one with a string of the same characters.
        /// </summary>
        private static string Decode(Int32 index, Int32 offset, Int32 length)
        {
            // GetString validates the range before decoding. A negative offset or length, or an
            // offset plus length past the end of the array, raises ArgumentOutOfRangeException.
            // Bytes that are not valid UTF-8 become U+FFFD under the default replacement behaviour
            // of Encoding.UTF8; this includes a multi-byte character cut off by the end of the
            // range. The result never has more UTF-16 units than the range has bytes, so 84 bytes
            // give at most 84 units.
            string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
            // The store happens only after GetString returns. A failed decode therefore leaves the
            // slot null, and the next call to the same accessor tries again. An index outside 0 to
            // 2565 throws IndexOutOfRangeException here, after the decoding work has already been
            // done.
            StringCache[index] = value;
            // Returns the local reference just stored. The first caller and later cache hits share
            // one string instance, unless another thread overwrote the slot in between, in which
            // case later hits see that thread's equal copy instead.
            return value;
        }

        #endregion
        /// <summary>
        /// Returns slot 0 when it already holds a string; otherwise it decodes bytes 0 to 83 of
        /// EncodedBytes, 84 bytes in all, and caches the result. The ?? operator evaluates its
        /// right side only for null. The buffer is therefore read for this entry once, on the first
        /// call, or again only if code sets StringCache[0] back to null.
        /// </summary>
        public static string CachedString0()
        {
            return StringCache[0] ?? Decode(0, 0, 84);
        }
        /// <summary>
        /// Decodes bytes 84 to 112. The offset is where entry 0 stops, 0 + 84 = 84. This entry's
        /// end, 84 + 29 = 113, is entry 2's offset, so these neighbouring ranges meet with no gap
        /// and no overlap.
        /// </summary>
        public static string CachedString1()
        {
            return StringCache[1] ?? Decode(1, 84, 29);
        }
        /// <summary>
        /// Fifteen bytes, 113 to 127. The range ends just before the one-byte entry 3 at offset
        /// 128, since 113 + 15 = 128.
        /// </summary>
        public static string CachedString2()
        {
            return StringCache[2] ?? Decode(2, 113, 15);
        }
        /// <summary>
        /// A one-byte range covering byte 128 only. A single byte below 0x80 decodes to one
        /// character. Any other lone byte is not a complete UTF-8 sequence and decodes to U+FFFD,
        /// so the result always has exactly one character.
        /// </summary>
        public static string CachedString3()
        {
            return StringCache[3] ?? Decode(3, 128, 1);
        }
        /// <summary>
        /// Two bytes, 129 and 130. Depending on their values they decode to two one-byte
        /// characters, one two-byte character, or replacement characters, so the cached string has
        /// a length of 1 or 2.
        /// </summary>
        public static string CachedString4()
        {
            return StringCache[4] ?? Decode(4, 129, 2);
        }
        /// <summary>
        /// Bytes 131 to 207. The offset 131 = 129 + 2 follows straight after the two-byte entry 4.
        /// If the length of any earlier entry changes, the offset this entry needs changes with it.
        /// </summary>
        public static string CachedString5()
        {
            return StringCache[5] ?? Decode(5, 131, 77);
        }
        /// <summary>
        /// Bytes 208 to 296, since 208 + 89 = 297, where entry 7 begins. The string can have fewer
        /// than 89 characters if any character in the range takes more than one UTF-8 byte.
        /// </summary>
        public static string CachedString6()
        {
            return StringCache[6] ?? Decode(6, 208, 89);
        }
        /// <summary>
        /// Exactly 128 bytes, 297 to 424, so entry 8 starts at 297 + 128 = 425.
        /// </summary>
        public static string CachedString7()
        {
            return StringCache[7] ?? Decode(7, 297, 128);
        }
        /// <summary>
        /// Bytes 425 to 555, 131 of them, so entry 9 begins at 556. This is one of the larger
        /// ranges in the first block; the first call pays for decoding all of it, and later calls
        /// cost only an array read and a null check.
        /// </summary>
        public static string CachedString8()
        {
            return StringCache[8] ?? Decode(8, 425, 131);
        }
        /// <summary>
        /// Reads 101 bytes from offset 556, ending at byte 656. If EncodedBytes is shorter than 657
        /// bytes, this call throws ArgumentOutOfRangeException and leaves slot 9 null.
        /// </summary>
        public static string CachedString9()
        {
            return StringCache[9] ?? Decode(9, 556, 101);
        }
        /// <summary>
        /// Bytes 657 to 689: the 33 bytes between entry 9's end at 657 and entry 11's start at 690.
        /// </summary>
        public static string CachedString10()
        {
            return StringCache[10] ?? Decode(10, 657, 33);
        }
        /// <summary>
        /// Bytes 690 to 805, since 690 + 116 = 806, which is entry 12's offset. Slot 11 is written
        /// only by this method's call to Decode, or by outside code that assigns StringCache[11]
        /// directly.
        /// </summary>
        public static string CachedString11()
        {
            return StringCache[11] ?? Decode(11, 690, 116);
        }
        /// <summary>
        /// Bytes 806 to 903, 98 bytes. The slot index and the method number are both 12; Decode
        /// relies on the caller to keep those two matched.
        /// </summary>
        public static string CachedString12()
        {
            return StringCache[12] ?? Decode(12, 806, 98);
        }
        /// <summary>
        /// Bytes 904 to 1039. This 136-byte range ends at 1040, the offset entry 14 uses.
        /// </summary>
        public static string CachedString13()
        {
            return StringCache[13] ?? Decode(13, 904, 136);
        }
        /// <summary>
        /// Bytes 1040 to 1103, 64 bytes. This range is independent of slot 14's current value: once
        /// the slot is filled, these bytes are never read again by this accessor.
        /// </summary>
        public static string CachedString14()
        {
            return StringCache[14] ?? Decode(14, 1040, 64);
        }
        /// <summary>
        /// Bytes 1104 to 1149, since 1104 + 46 = 1150.
        /// </summary>
        public static string CachedString15()
        {
            return StringCache[15] ?? Decode(15, 1104, 46);
        }
        /// <summary>
        /// Bytes 1150 to 1215, 66 bytes. The next entry starts at 1216.
        /// </summary>
        public static string CachedString16()
        {
            return StringCache[16] ?? Decode(16, 1150, 66);
        }
        /// <summary>
        /// Bytes 1216 to 1263, since 1216 + 48 = 1264.
        /// </summary>
        public static string CachedString17()
        {
            return StringCache[17] ?? Decode(17, 1216, 48);
        }
        /// <summary>
        /// Bytes 1264 to 1383, 120 bytes, ending where entry 19 begins at 1384.
        /// </summary>
        public static string CachedString18()
        {
            return StringCache[18] ?? Decode(18, 1264, 120);
        }
        /// <summary>
        /// Bytes 1384 to 1539. At 156 bytes this is among the longest ranges before entry 144, and
        /// the decoded string has at most 156 UTF-16 units.
        /// </summary>
        public static string CachedString19()
        {
            return StringCache[19] ?? Decode(19, 1384, 156);
        }
        /// <summary>
        /// Bytes 1540 to 1664, since 1540 + 125 = 1665.
        /// </summary>
        public static string CachedString20()
        {
            return StringCache[20] ?? Decode(20, 1540, 125);
        }
        /// <summary>
        /// Bytes 1665 to 1802, 138 bytes.
        /// </summary>
        public static string CachedString21()
        {
            return StringCache[21] ?? Decode(21, 1665, 138);
        }
        /// <summary>
        /// Bytes 1803 to 1943, 141 bytes. Entry 23 starts at 1944.
        /// </summary>
        public static string CachedString22()
        {
            return StringCache[22] ?? Decode(22, 1803, 141);
        }
        /// <summary>
        /// Bytes 1944 to 2021, since 1944 + 78 = 2022.
        /// </summary>
        public static string CachedString23()
        {
            return StringCache[23] ?? Decode(23, 1944, 78);
        }
        /// <summary>
        /// Bytes 2022 to 2128, 107 bytes.
        /// </summary>
        public static string CachedString24()
        {
            return StringCache[24] ?? Decode(24, 2022, 107);
        }
        /// <summary>
        /// Bytes 2129 to 2200, since 2129 + 72 = 2201. The number 2129 is a byte offset here; it is
        /// unrelated to slot 2129, which the method Fs reads.
        /// </summary>
        public static string CachedString25()
        {
            return StringCache[25] ?? Decode(25, 2129, 72);
        }
        /// <summary>
        /// Bytes 2201 to 2254, 54 bytes.
        /// </summary>
        public static string CachedString26()
        {
            return StringCache[26] ?? Decode(26, 2201, 54);
        }
        /// <summary>
        /// Bytes 2255 to 2314, 60 bytes, ending at entry 28's offset of 2315.
        /// </summary>
        public static string CachedString27()
        {
            return StringCache[27] ?? Decode(27, 2255, 60);
        }
        /// <summary>
        /// Bytes 2315 to 2380, since 2315 + 66 = 2381.
        /// </summary>
        public static string CachedString28()
        {
            return StringCache[28] ?? Decode(28, 2315, 66);
        }
        /// <summary>
        /// Bytes 2381 to 2428, 48 bytes.
        /// </summary>
        public static string CachedString29()
        {
            return StringCache[29] ?? Decode(29, 2381, 48);
        }
        /// <summary>
        /// Bytes 2429 to 2566, 138 bytes. Its end, 2567, happens to exceed the 2566 cache slots,
        /// but offsets count bytes in EncodedBytes and are never checked against the size of
        /// StringCache.
        /// </summary>
        public static string CachedString30()
        {
            return StringCache[30] ?? Decode(30, 2429, 138);
        }
        /// <summary>
        /// Bytes 2567 to 2645, since 2567 + 79 = 2646.
        /// </summary>
        public static string CachedString31()
        {
            return StringCache[31] ?? Decode(31, 2567, 79);
        }
        /// <summary>
        /// Bytes 2646 to 2712, 67 bytes.
        /// </summary>
        public static string CachedString32()
        {
            return StringCache[32] ?? Decode(32, 2646, 67);
        }
        /// <summary>
        /// Bytes 2713 to 2726, a short 14-byte range between two longer ones.
        /// </summary>
        public static string CachedString33()
        {
            return StringCache[33] ?? Decode(33, 2713, 14);
        }
        /// <summary>
        /// Bytes 2727 to 2838, 112 bytes, since 2727 + 112 = 2839.
        /// </summary>
        public static string CachedString34()
        {
            return StringCache[34] ?? Decode(34, 2727, 112);
        }
        /// <summary>
        /// Bytes 2839 to 2917, 79 bytes.
        /// </summary>
        public static string CachedString35()
        {
            return StringCache[35] ?? Decode(35, 2839, 79);
        }
        /// <summary>
        /// Bytes 2918 to 2932, 15 bytes.
        /// </summary>
        public static string CachedString36()
        {
            return StringCache[36] ?? Decode(36, 2918, 15);
        }
        /// <summary>
        /// Bytes 2933 to 3000, since 2933 + 68 = 3001.
        /// </summary>
        public static string CachedString37()
        {
            return StringCache[37] ?? Decode(37, 2933, 68);
        }
        /// <summary>
        /// Bytes 3001 to 3070, 70 bytes.
        /// </summary>
        public static string CachedString38()
        {
            return StringCache[38] ?? Decode(38, 3001, 70);
        }
        /// <summary>
        /// Bytes 3071 to 3139, 69 bytes, ending where entry 40 begins at 3140.
        /// </summary>
        public static string CachedString39()
        {
            return StringCache[39] ?? Decode(39, 3071, 69);
        }
        /// <summary>
        /// Bytes 3140 to 3249, 110 bytes.
        /// </summary>
        public static string CachedString40()
        {
            return StringCache[40] ?? Decode(40, 3140, 110);
        }
        /// <summary>
        /// Bytes 3250 to 3331, since 3250 + 82 = 3332.
        /// </summary>
        public static string CachedString41()
        {
            return StringCache[41] ?? Decode(41, 3250, 82);
        }
        /// <summary>
        /// Bytes 3332 to 3382, 51 bytes.
        /// </summary>
        public static string CachedString42()
        {
            return StringCache[42] ?? Decode(42, 3332, 51);
        }
        /// <summary>
        /// Bytes 3383 to 3469, 87 bytes.
        /// </summary>
        public static string CachedString43()
        {
            return StringCache[43] ?? Decode(43, 3383, 87);
        }
        /// <summary>
        /// Bytes 3470 to 3518, since 3470 + 49 = 3519.
        /// </summary>
        public static string CachedString44()
        {
            return StringCache[44] ?? Decode(44, 3470, 49);
        }
        /// <summary>
        /// Bytes 3519 to 3610, 92 bytes.
        /// </summary>
        public static string CachedString45()
        {
            return StringCache[45] ?? Decode(45, 3519, 92);
        }
        /// <summary>
        /// Bytes 3611 to 3655, 45 bytes.
        /// </summary>
        public static string CachedString46()
        {
            return StringCache[46] ?? Decode(46, 3611, 45);
        }
        /// <summary>
        /// Bytes 3656 to 3724, since 3656 + 69 = 3725.
        /// </summary>
        public static string CachedString47()
        {
            return StringCache[47] ?? Decode(47, 3656, 69);
        }
        /// <summary>
        /// Bytes 3725 to 3794, 70 bytes.
        /// </summary>
        public static string CachedString48()
        {
            return StringCache[48] ?? Decode(48, 3725, 70);
        }
        /// <summary>
        /// Bytes 3795 to 3920, 126 bytes, ending at entry 50's offset of 3921.
        /// </summary>
        public static string CachedString49()
        {
            return StringCache[49] ?? Decode(49, 3795, 126);
        }
        /// <summary>
        /// Bytes 3921 to 3996, 76 bytes.
        /// </summary>
        public static string CachedString50()
        {
            return StringCache[50] ?? Decode(50, 3921, 76);
        }
        /// <summary>
        /// Bytes 3997 to 4046, since 3997 + 50 = 4047.
        /// </summary>
        public static string CachedString51()
        {
            return StringCache[51] ?? Decode(51, 3997, 50);
        }
        /// <summary>
        /// Bytes 4047 to 4175, 129 bytes.
        /// </summary>
        public static string CachedString52()
        {
            return StringCache[52] ?? Decode(52, 4047, 129);
        }
        /// <summary>
        /// Bytes 4176 to 4228, 53 bytes.
        /// </summary>
        public static string CachedString53()
        {
            return StringCache[53] ?? Decode(53, 4176, 53);
        }
        /// <summary>
        /// Bytes 4229 to 4276, since 4229 + 48 = 4277.
        /// </summary>
        public static string CachedString54()
        {
            return StringCache[54] ?? Decode(54, 4229, 48);
        }
        /// <summary>
        /// Bytes 4277 to 4328, 52 bytes. Entry 56 has the same length but a different offset, 4329,
        /// so the two decode different bytes even when their results are equal in length.
        /// </summary>
        public static string CachedString55()
        {
            return StringCache[55] ?? Decode(55, 4277, 52);
        }
        /// <summary>
        /// Bytes 4329 to 4380, 52 bytes, starting exactly where entry 55 ends.
        /// </summary>
        public static string CachedString56()
        {
            return StringCache[56] ?? Decode(56, 4329, 52);
        }
        /// <summary>
        /// Bytes 4381 to 4421, since 4381 + 41 = 4422.
        /// </summary>
        public static string CachedString57()
        {
            return StringCache[57] ?? Decode(57, 4381, 41);
        }
        /// <summary>
        /// Bytes 4422 to 4515, 94 bytes.
        /// </summary>
        public static string CachedString58()
        {
            return StringCache[58] ?? Decode(58, 4422, 94);
        }
        /// <summary>
        /// Bytes 4516 to 4600, 85 bytes.
        /// </summary>
        public static string CachedString59()
        {
            return StringCache[59] ?? Decode(59, 4516, 85);
        }
        /// <summary>
        /// Bytes 4601 to 4655, since 4601 + 55 = 4656.
        /// </summary>
        public static string CachedString60()
        {
            return StringCache[60] ?? Decode(60, 4601, 55);
        }
        public static string CachedString61()
        {
            return StringCache[61] ?? Decode(61, 4656, 50);
        }
        /// <summary>
        /// Bytes 4706 to 4766, 61 bytes.
        /// </summary>
        public static string CachedString62()
        {
            return StringCache[62] ?? Decode(62, 4706, 61);
        }
        /// <summary>
        /// Bytes 4767 to 4858, since 4767 + 92 = 4859.
        /// </summary>
        public static string CachedString63()
        {
            return StringCache[63] ?? Decode(63, 4767, 92);
        }
        public static string CachedString64()
        {
            return StringCache[64] ?? Decode(64, 4859, 56);
        }
        /// <summary>
        /// Bytes 4915 to 4964, 50 bytes.
        /// </summary>
        public static string CachedString65()
        {
            return StringCache[65] ?? Decode(65, 4915, 50);
        }
        /// <summary>
        /// Bytes 4965 to 5051, since 4965 + 87 = 5052.
        /// </summary>
        public static string CachedString66()
        {
            return StringCache[66] ?? Decode(66, 4965, 87);
        }
        public static string CachedString67()
        {
            return StringCache[67] ?? Decode(67, 5052, 55);
        }
        /// <summary>
        /// Bytes 5107 to 5186, 80 bytes.
        /// </summary>
        public static string CachedString68()
        {
            return StringCache[68] ?? Decode(68, 5107, 80);
        }
        /// <summary>
        /// Bytes 5187 to 5214, 28 bytes.
        /// </summary>
        public static string CachedString69()
        {
            return StringCache[69] ?? Decode(69, 5187, 28);
        }
        /// <summary>
        /// Bytes 5215 to 5263, since 5215 + 49 = 5264.
        /// </summary>
        public static string CachedString70()
        {
            return StringCache[70] ?? Decode(70, 5215, 49);
        }
        public static string CachedString71()
        {
            return StringCache[71] ?? Decode(71, 5264, 50);
        }
        /// <summary>
        /// Bytes 5314 to 5418, 105 bytes. It is followed by a run of short entries, from 73 to 84,
        /// none longer than 34 bytes.
        /// </summary>
        public static string CachedString72()
        {
            return StringCache[72] ?? Decode(72, 5314, 105);
        }
        /// <summary>
        /// Bytes 5419 to 5443, 25 bytes.
        /// </summary>
        public static string CachedString73()
        {
            return StringCache[73] ?? Decode(73, 5419, 25);
        }
        /// <summary>
        /// Bytes 5444 to 5464, since 5444 + 21 = 5465.
        /// </summary>
        public static string CachedString74()
        {
            return StringCache[74] ?? Decode(74, 5444, 21);
        }
        /// <summary>
        /// Bytes 5465 to 5493, 29 bytes.
        /// </summary>
        public static string CachedString75()
        {
            return StringCache[75] ?? Decode(75, 5465, 29);
        }
        /// <summary>
        /// Bytes 5494 to 5527, 34 bytes.
        /// </summary>
        public static string CachedString76()
        {
            return StringCache[76] ?? Decode(76, 5494, 34);
        }
        /// <summary>
        /// Bytes 5528 to 5534. Seven bytes give a string of at most seven characters, and fewer if
        /// any character takes more than one byte.
        /// </summary>
        public static string CachedString77()
        {
            return StringCache[77] ?? Decode(77, 5528, 7);
        }
        /// <summary>
        /// Bytes 5535 to 5546, since 5535 + 12 = 5547.
        /// </summary>
        public static string CachedString78()
        {
            return StringCache[78] ?? Decode(78, 5535, 12);
        }
        /// <summary>
        /// Bytes 5547 to 5564, 18 bytes.
        /// </summary>
        public static string CachedString79()
        {
            return StringCache[79] ?? Decode(79, 5547, 18);
        }
        /// <summary>
        /// Bytes 5565 to 5585, 21 bytes.
        /// </summary>
        public static string CachedString80()
        {
            return StringCache[80] ?? Decode(80, 5565, 21);
        }
        /// <summary>
        /// Bytes 5586 to 5600, since 5586 + 15 = 5601.
        /// </summary>
        public static string CachedString81()
        {
            return StringCache[81] ?? Decode(81, 5586, 15);
        }
        /// <summary>
        /// Bytes 5601 to 5624, 24 bytes.
        /// </summary>
        public static string CachedString82()
        {
            return StringCache[82] ?? Decode(82, 5601, 24);
        }
        /// <summary>
        /// Bytes 5625 to 5633, 9 bytes.
        /// </summary>
        public static string CachedString83()
        {
            return StringCache[83] ?? Decode(83, 5625, 9);
        }
        /// <summary>
        /// Bytes 5634 to 5656, since 5634 + 23 = 5657.
        /// </summary>
        public static string CachedString84()
        {
            return StringCache[84] ?? Decode(84, 5634, 23);
        }
        /// <summary>
        /// Bytes 5657 to 5760, 104 bytes. It ends at 5761, the start of six consecutive one-byte
        /// entries, 86 to 91.
        /// </summary>
        public static string CachedString85()
        {
            return StringCache[85] ?? Decode(85, 5657, 104);
        }
        /// <summary>
        /// First of six one-byte entries, covering byte 5761. Each one decodes a single byte,
        /// giving one character: the byte itself if it is below 0x80, otherwise U+FFFD.
        /// </summary>
        public static string CachedString86()
        {
            return StringCache[86] ?? Decode(86, 5761, 1);
        }
        /// <summary>
        /// Byte 5762 alone. The offset is entry 86's offset plus its length of 1.
        /// </summary>
        public static string CachedString87()
        {
            return StringCache[87] ?? Decode(87, 5762, 1);
        }
        /// <summary>
        /// Byte 5763 alone. A one-byte range cannot hold any multi-byte character, so a byte of
        /// 0x80 or above here decodes to U+FFFD rather than to its intended character.
        /// </summary>
        public static string CachedString88()
        {
            return StringCache[88] ?? Decode(88, 5763, 1);
        }
        /// <summary>
        /// Byte 5764 alone, the fourth of the one-byte run.
        /// </summary>
        public static string CachedString89()
        {
            return StringCache[89] ?? Decode(89, 5764, 1);
        }
        /// <summary>
        /// Byte 5765 alone. Like the others in the run, the first call stores a one-character
        /// string, and later calls return it without reading the buffer.
        /// </summary>
        public static string CachedString90()
        {
            return StringCache[90] ?? Decode(90, 5765, 1);
        }
        /// <summary>
        /// Byte 5766 alone, the last of the one-byte run. Entry 92 starts right after it at 5767.
        /// </summary>
        public static string CachedString91()
        {
            return StringCache[91] ?? Decode(91, 5766, 1);
        }
        /// <summary>
        /// Bytes 5767 to 5800, since 5767 + 34 = 5801.
        /// </summary>
        public static string CachedString92()
        {
            return StringCache[92] ?? Decode(92, 5767, 34);
        }
        /// <summary>
        /// Bytes 5801 to 5820, 20 bytes.
        /// </summary>
        public static string CachedString93()
        {
            return StringCache[93] ?? Decode(93, 5801, 20);
        }
        /// <summary>
        /// Bytes 5821 to 5827, 7 bytes.
        /// </summary>
        public static string CachedString94()
        {
            return StringCache[94] ?? Decode(94, 5821, 7);
        }
        /// <summary>
        /// Bytes 5828 to 5841, since 5828 + 14 = 5842.
        /// </summary>
        public static string CachedString95()
        {
            return StringCache[95] ?? Decode(95, 5828, 14);
        }
        /// <summary>
        /// Bytes 5842 to 5860, 19 bytes.
        /// </summary>
        public static string CachedString96()
        {
            return StringCache[96] ?? Decode(96, 5842, 19);
        }
        /// <summary>
        /// Bytes 5861 to 5881, 21 bytes.
        /// </summary>
        public static string CachedString97()
        {
            return StringCache[97] ?? Decode(97, 5861, 21);
        }
        /// <summary>
        /// Bytes 5882 to 5952, since 5882 + 71 = 5953.
        /// </summary>
        public static string CachedString98()
        {
            return StringCache[98] ?? Decode(98, 5882, 71);
        }
        /// <summary>
        /// Bytes 5953 to 5960, 8 bytes.
        /// </summary>
        public static string CachedString99()
        {
            return StringCache[99] ?? Decode(99, 5953, 8);
        }
        /// <summary>
        /// Bytes 5961 to 5970, 10 bytes.
        /// </summary>
        public static string CachedString100()
        {
            return StringCache[100] ?? Decode(100, 5961, 10);
        }
        /// <summary>
        /// Bytes 5971 to 5976, since 5971 + 6 = 5977.
        /// </summary>
        public static string CachedString101()
        {
            return StringCache[101] ?? Decode(101, 5971, 6);
        }
        /// <summary>
        /// Bytes 5977 to 5987, 11 bytes.
        /// </summary>
        public static string CachedString102()
        {
            return StringCache[102] ?? Decode(102, 5977, 11);
        }
        /// <summary>
        /// Bytes 5988 to 5994, 7 bytes.
        /// </summary>
        public static string CachedString103()
        {
            return StringCache[103] ?? Decode(103, 5988, 7);
        }
        /// <summary>
        /// Bytes 5995 to 6005, since 5995 + 11 = 6006.
        /// </summary>
        public static string CachedString104()
        {
            return StringCache[104] ?? Decode(104, 5995, 11);
        }
        /// <summary>
        /// Bytes 6006 to 6032, 27 bytes. Entry 107 also has 27 bytes, taken from 6151 on.
        /// </summary>
        public static string CachedString105()
        {
            return StringCache[105] ?? Decode(105, 6006, 27);
        }
        /// <summary>
        /// Bytes 6033 to 6150, 118 bytes.
        /// </summary>
        public static string CachedString106()
        {
            return StringCache[106] ?? Decode(106, 6033, 118);
        }
        /// <summary>
        /// Bytes 6151 to 6177, since 6151 + 27 = 6178.
        /// </summary>
        public static string CachedString107()
        {
            return StringCache[107] ?? Decode(107, 6151, 27);
        }
        /// <summary>
        /// Bytes 6178 to 6298, 121 bytes. Entry 109 is exactly as long and starts where this one
        /// ends.
        /// </summary>
        public static string CachedString108()
        {
            return StringCache[108] ?? Decode(108, 6178, 121);
        }
        /// <summary>
        /// Bytes 6299 to 6419, since 6299 + 121 = 6420.
        /// </summary>
        public static string CachedString109()
        {
            return StringCache[109] ?? Decode(109, 6299, 121);
        }
        /// <summary>
        /// Bytes 6420 to 6536, 117 bytes.
        /// </summary>
        public static string CachedString110()
        {
            return StringCache[110] ?? Decode(110, 6420, 117);
        }
        /// <summary>
        /// Two bytes, 6537 and 6538, so the cached string has a length of 1 or 2, depending on
        /// whether the bytes form one two-byte character.
        /// </summary>
        public static string CachedString111()
        {
            return StringCache[111] ?? Decode(111, 6537, 2);
        }
        /// <summary>
        /// Bytes 6539 to 6592, since 6539 + 54 = 6593.
        /// </summary>
        public static string CachedString112()
        {
            return StringCache[112] ?? Decode(112, 6539, 54);
        }
        /// <summary>
        /// Bytes 6593 to 6634, 42 bytes.
        /// </summary>
        public static string CachedString113()
        {
            return StringCache[113] ?? Decode(113, 6593, 42);
        }
        /// <summary>
        /// Bytes 6635 to 6680, 46 bytes.
        /// </summary>
        public static string CachedString114()
        {
            return StringCache[114] ?? Decode(114, 6635, 46);
        }
        /// <summary>
        /// Bytes 6681 to 6696, since 6681 + 16 = 6697.
        /// </summary>
        public static string CachedString115()
        {
            return StringCache[115] ?? Decode(115, 6681, 16);
        }
        /// <summary>
        /// Bytes 6697 to 6721, 25 bytes. It ends at 6722, the offset that both entry 117 and entry
        /// 118 use.
        /// </summary>
        public static string CachedString116()
        {
            return StringCache[116] ?? Decode(116, 6697, 25);
        }
        /// <summary>
        /// Zero length at offset 6722. GetString reads no bytes and returns an empty string, which
        /// is not null, so it is cached and Decode is not called again for slot 117. The offset is
        /// still range-checked, so an EncodedBytes shorter than 6722 bytes makes even this call
        /// throw.
        /// </summary>
        public static string CachedString117()
        {
            return StringCache[117] ?? Decode(117, 6722, 0);
        }
        /// <summary>
        /// Starts at 6722, the same offset as entry 117, because 6722 + 0 = 6722. The two entries
        /// share no byte, since entry 117 covers none; this one reads bytes 6722 to 6733.
        /// </summary>
        public static string CachedString118()
        {
            return StringCache[118] ?? Decode(118, 6722, 12);
        }
        /// <summary>
        /// Bytes 6734 to 6745, 12 bytes, the same length as entry 118 but the following range.
        /// </summary>
        public static string CachedString119()
        {
            return StringCache[119] ?? Decode(119, 6734, 12);
        }
        /// <summary>
        /// Bytes 6746 to 6763, since 6746 + 18 = 6764.
        /// </summary>
        public static string CachedString120()
        {
            return StringCache[120] ?? Decode(120, 6746, 18);
        }
        /// <summary>
        /// Byte 6764 alone, giving a one-character string.
        /// </summary>
        public static string CachedString121()
        {
            return StringCache[121] ?? Decode(121, 6764, 1);
        }
        /// <summary>
        /// Bytes 6765 to 6770, 6 bytes.
        /// </summary>
        public static string CachedString122()
        {
            return StringCache[122] ?? Decode(122, 6765, 6);
        }
        /// <summary>
        /// Bytes 6771 to 6807, since 6771 + 37 = 6808.
        /// </summary>
        public static string CachedString123()
        {
            return StringCache[123] ?? Decode(123, 6771, 37);
        }
        /// <summary>
        /// Byte 6808 alone, another one-byte entry; it cannot carry a multi-byte character.
        /// </summary>
        public static string CachedString124()
        {
            return StringCache[124] ?? Decode(124, 6808, 1);
        }
        /// <summary>
        /// Bytes 6809 to 6816, 8 bytes. Entry 126 is also 8 bytes and follows at 6817.
        /// </summary>
        public static string CachedString125()
        {
            return StringCache[125] ?? Decode(125, 6809, 8);
        }
        /// <summary>
        /// Bytes 6817 to 6824, since 6817 + 8 = 6825.
        /// </summary>
        public static string CachedString126()
        {
            return StringCache[126] ?? Decode(126, 6817, 8);
        }
        /// <summary>
        /// Bytes 6825 to 6827, 3 bytes: up to three one-byte characters, or fewer if they form a
        /// multi-byte character.
        /// </summary>
        public static string CachedString127()
        {
            return StringCache[127] ?? Decode(127, 6825, 3);
        }
        /// <summary>
        /// Bytes 6828 to 6830, 3 bytes, directly after entry 127.
        /// </summary>
        public static string CachedString128()
        {
            return StringCache[128] ?? Decode(128, 6828, 3);
        }
        /// <summary>
        /// Bytes 6831 to 6835, since 6831 + 5 = 6836.
        /// </summary>
        public static string CachedString129()
        {
            return StringCache[129] ?? Decode(129, 6831, 5);
        }
        /// <summary>
        /// Bytes 6836 to 6839, 4 bytes.
        /// </summary>
        public static string CachedString130()
        {
            return StringCache[130] ?? Decode(130, 6836, 4);
        }
        /// <summary>
        /// Bytes 6840 to 6843, 4 bytes, the same length as entry 130 and immediately after it.
        /// </summary>
        public static string CachedString131()
        {
            return StringCache[131] ?? Decode(131, 6840, 4);
        }
        /// <summary>
        /// Bytes 6844 to 6853, since 6844 + 10 = 6854.
        /// </summary>
        public static string CachedString132()
        {
            return StringCache[132] ?? Decode(132, 6844, 10);
        }
        /// <summary>
        /// Bytes 6854 to 6943, 90 bytes.
        /// </summary>
        public static string CachedString133()
        {
            return StringCache[133] ?? Decode(133, 6854, 90);
        }
        /// <summary>
        /// Bytes 6944 to 6948, 5 bytes.
        /// </summary>
        public static string CachedString134()
        {
            return StringCache[134] ?? Decode(134, 6944, 5);
        }
        /// <summary>
        /// Bytes 6949 to 7035, since 6949 + 87 = 7036.
        /// </summary>
        public static string CachedString135()
        {
            return StringCache[135] ?? Decode(135, 6949, 87);
        }
        /// <summary>
        /// Bytes 7036 to 7043, 8 bytes.
        /// </summary>
        public static string CachedString136()
        {
            return StringCache[136] ?? Decode(136, 7036, 8);
        }
        /// <summary>
        /// Bytes 7044 to 7053, 10 bytes.
        /// </summary>
        public static string CachedString137()
        {
            return StringCache[137] ?? Decode(137, 7044, 10);
        }
        /// <summary>
        /// Bytes 7054 to 7069, since 7054 + 16 = 7070.
        /// </summary>
        public static string CachedString138()
        {
            return StringCache[138] ?? Decode(138, 7054, 16);
        }
        /// <summary>
        /// Bytes 7070 to 7076, 7 bytes.
        /// </summary>
        public static string CachedString139()
        {
            return StringCache[139] ?? Decode(139, 7070, 7);
        }
        /// <summary>
        /// Two bytes, 7077 and 7078. Entry 141 is two bytes as well and begins at 7079.
        /// </summary>
        public static string CachedString140()
        {
            return StringCache[140] ?? Decode(140, 7077, 2);
        }
        /// <summary>
        /// Two bytes, 7079 and 7080, so the cached string has a length of 1 or 2.
        /// </summary>
        public static string CachedString141()
        {
            return StringCache[141] ?? Decode(141, 7079, 2);
        }
        /// <summary>
        /// Bytes 7081 to 7093, since 7081 + 13 = 7094.
        /// </summary>
        public static string CachedString142()
        {
            return StringCache[142] ?? Decode(142, 7081, 13);
        }
        /// <summary>
        /// Bytes 7094 to 7103, 10 bytes.
        /// </summary>
        public static string CachedString143()
        {
            return StringCache[143] ?? Decode(143, 7094, 10);
        }
        /// <summary>
        /// Bytes 7104 to 7257, 154 bytes, the first of four long entries between 144 and 148.
        /// </summary>
        public static string CachedString144()
        {
            return StringCache[144] ?? Decode(144, 7104, 154);
        }
        /// <summary>
        /// Bytes 7258 to 7419, since 7258 + 162 = 7420. Entry 148 has the same length, 162, at
        /// offset 7603.
        /// </summary>
        public static string CachedString145()
        {
            return StringCache[145] ?? Decode(145, 7258, 162);
        }
        /// <summary>
        /// Bytes 7420 to 7430, 11 bytes, a short entry between two long ones.
        /// </summary>
        public static string CachedString146()
        {
            return StringCache[146] ?? Decode(146, 7420, 11);
        }
        /// <summary>
        /// Bytes 7431 to 7602, 172 bytes, since 7431 + 172 = 7603.
        /// </summary>
        public static string CachedString147()
        {
            return StringCache[147] ?? Decode(147, 7431, 172);
        }
        /// <summary>
        /// Bytes 7603 to 7764, 162 bytes.
        /// </summary>
        public static string CachedString148()
        {
            return StringCache[148] ?? Decode(148, 7603, 162);
        }
        /// <summary>
        /// Bytes 7765 to 7773, 9 bytes.
        /// </summary>
        public static string CachedString149()
        {
            return StringCache[149] ?? Decode(149, 7765, 9);
        }
        /// <summary>
        /// Bytes 7774 to 7798, since 7774 + 25 = 7799.
        /// </summary>
        public static string CachedString150()
        {
            return StringCache[150] ?? Decode(150, 7774, 25);
        }
        /// <summary>
        /// Bytes 7799 to 7803, 5 bytes.
        /// </summary>
        public static string CachedString151()
        {
            return StringCache[151] ?? Decode(151, 7799, 5);
        }
        /// <summary>
        /// Bytes 7804 to 7822, 19 bytes.
        /// </summary>
        public static string CachedString152()
        {
            return StringCache[152] ?? Decode(152, 7804, 19);
        }
        /// <summary>
        /// Bytes 7823 to 8028, 206 bytes, the longest range in the table. Its first call does the
        /// most decoding work of any entry, and the string has at most 206 UTF-16 units.
        /// </summary>
        public static string CachedString153()
        {
            return StringCache[153] ?? Decode(153, 7823, 206);
        }
        /// <summary>
        /// Bytes 8029 to 8041, since 8029 + 13 = 8042.
        /// </summary>
        public static string CachedString154()
        {
            return StringCache[154] ?? Decode(154, 8029, 13);
        }
        /// <summary>
        /// Bytes 8042 to 8053, 12 bytes.
        /// </summary>
        public static string CachedString155()
        {
            return StringCache[155] ?? Decode(155, 8042, 12);
        }
        /// <summary>
        /// Bytes 8054 to 8060, 7 bytes.
        /// </summary>
        public static string CachedString156()
        {
            return StringCache[156] ?? Decode(156, 8054, 7);
        }
        /// <summary>
        /// Bytes 8061 to 8075, since 8061 + 15 = 8076.
        /// </summary>
        public static string CachedString157()
        {
            return StringCache[157] ?? Decode(157, 8061, 15);
        }
        /// <summary>
        /// Bytes 8076 to 8089, 14 bytes.
        /// </summary>
        public static string CachedString158()
        {
            return StringCache[158] ?? Decode(158, 8076, 14);
        }
        /// <summary>
        /// Bytes 8090 to 8140, 51 bytes.
        /// </summary>
        public static string CachedString159()
        {
            return StringCache[159] ?? Decode(159, 8090, 51);
        }
        /// <summary>
        /// Bytes 8141 to 8177, since 8141 + 37 = 8178.
        /// </summary>
        public static string CachedString160()
        {
            return StringCache[160] ?? Decode(160, 8141, 37);
        }
        /// <summary>
        /// Bytes 8178 to 8208, 31 bytes.
        /// </summary>
        public static string CachedString161()
        {
            return StringCache[161] ?? Decode(161, 8178, 31);
        }
        /// <summary>
        /// Bytes 8209 to 8236, 28 bytes.
        /// </summary>
        public static string CachedString162()
        {
            return StringCache[162] ?? Decode(162, 8209, 28);
        }
        /// <summary>
        /// Bytes 8237 to 8291, since 8237 + 55 = 8292.
        /// </summary>
        public static string CachedString163()
        {
            return StringCache[163] ?? Decode(163, 8237, 55);
        }
        /// <summary>
        /// Bytes 8292 to 8304, 13 bytes.
        /// </summary>
        public static string CachedString164()
        {
            return StringCache[164] ?? Decode(164, 8292, 13);
        }
        /// <summary>
        /// Bytes 8305 to 8334, 30 bytes.
        /// </summary>
        public static string CachedString165()
        {
            return StringCache[165] ?? Decode(165, 8305, 30);
        }
        public static string CachedString166()
        {
            return StringCache[166] ?? Decode(166, 8335, 12);
        }
        public static string CachedString167()
        {
            return StringCache[167] ?? Decode(167, 8347, 16);
        }
        public static string CachedString168()
        {
            return StringCache[168] ?? Decode(168, 8363, 14);
        }
        public static string CachedString169()
        {
            return StringCache[169] ?? Decode(169, 8377, 10);
        }
        /// <summary>
        /// Bytes 8387 to 8389, since 8387 + 3 = 8390.
        /// </summary>
        public static string CachedString170()
        {
            return StringCache[170] ?? Decode(170, 8387, 3);
        }
        public static string CachedString171()
        {
            return StringCache[171] ?? Decode(171, 8390, 11);
        }
        public static string CachedString172()
        {
            return StringCache[172] ?? Decode(172, 8401, 16);
        }
        public static string CachedString173()
        {
            return StringCache[173] ?? Decode(173, 8417, 9);
        }
        public static string CachedString174()
        {
            return StringCache[174] ?? Decode(174, 8426, 12);
        }
        public static string CachedString175()
        {
            return StringCache[175] ?? Decode(175, 8438, 17);
        }
        public static string CachedString176()
        {
            return StringCache[176] ?? Decode(176, 8455, 7);
        }
        public static string CachedString177()
        {
            return StringCache[177] ?? Decode(177, 8462, 5);
        }
        public static string CachedString178()
        {
            return StringCache[178] ?? Decode(178, 8467, 4);
        }
        public static string CachedString179()
        {
            return StringCache[179] ?? Decode(179, 8471, 4);
        }
        public static string CachedString180()
        {
            return StringCache[180] ?? Decode(180, 8475, 8);
        }
        public static string CachedString181()
        {
            return StringCache[181] ?? Decode(181, 8483, 6);
        }
        public static string CachedString182()
        {
            return StringCache[182] ?? Decode(182, 8489, 4);
        }
        public static string CachedString183()
        {
            return StringCache[183] ?? Decode(183, 8493, 4);
        }
        public static string CachedString184()
        {
            return StringCache[184] ?? Decode(184, 8497, 12);
        }
        /// <summary>
        /// Bytes 8509 to 8546, 38 bytes, the longest range between entries 166 and 189.
        /// </summary>
        public static string CachedString185()
        {
            return StringCache[185] ?? Decode(185, 8509, 38);
        }
        public static string CachedString186()
        {
            return StringCache[186] ?? Decode(186, 8547, 4);
        }
        public static string CachedString187()
        {
            return StringCache[187] ?? Decode(187, 8551, 13);
        }
        public static string CachedString188()
        {
            return StringCache[188] ?? Decode(188, 8564, 14);
        }
        public static string CachedString189()
        {
            return StringCache[189] ?? Decode(189, 8578, 10);
        }
        /// <summary>
        /// Bytes 8588 to 8619, since 8588 + 32 = 8620.
        /// </summary>
        public static string CachedString190()
        {
            return StringCache[190] ?? Decode(190, 8588, 32);
        }
        public static string CachedString191()
        {
            return StringCache[191] ?? Decode(191, 8620, 3);
        }
        public static string CachedString192()
        {
            return StringCache[192] ?? Decode(192, 8623, 16);
        }
        public static string CachedString193()
        {
            return StringCache[193] ?? Decode(193, 8639, 16);
        }
        public static string CachedString194()
        {
            return StringCache[194] ?? Decode(194, 8655, 12);
        }
        public static string CachedString195()
        {
            return StringCache[195] ?? Decode(195, 8667, 5);
        }
        public static string CachedString196()
        {
            return StringCache[196] ?? Decode(196, 8672, 6);
        }
        /// <summary>
        /// Bytes 8678 to 8708, 31 bytes.
        /// </summary>
        public static string CachedString197()
        {
            return StringCache[197] ?? Decode(197, 8678, 31);
        }
        public static string CachedString198()
        {
            return StringCache[198] ?? Decode(198, 8709, 4);
        }
        public static string CachedString199()
        {
            return StringCache[199] ?? Decode(199, 8713, 17);
        }
        /// <summary>
        /// Bytes 8730 to 8739, 10 bytes. Its slot, 200, is unrelated to the byte count; Decode uses
        /// the index only to choose where to store.
        /// </summary>
        public static string CachedString200()
        {
            return StringCache[200] ?? Decode(200, 8730, 10);
        }
        public static string CachedString201()
        {
            return StringCache[201] ?? Decode(201, 8740, 21);
        }
        public static string CachedString202()
        {
            return StringCache[202] ?? Decode(202, 8761, 10);
        }
        public static string CachedString203()
        {
            return StringCache[203] ?? Decode(203, 8771, 19);
        }
        public static string CachedString204()
        {
            return StringCache[204] ?? Decode(204, 8790, 11);
        }
        public static string CachedString205()
        {
            return StringCache[205] ?? Decode(205, 8801, 17);
        }
        public static string CachedString206()
        {
            return StringCache[206] ?? Decode(206, 8818, 9);
        }
        public static string CachedString207()
        {
            return StringCache[207] ?? Decode(207, 8827, 23);
        }
        public static string CachedString208()
        {
            return StringCache[208] ?? Decode(208, 8850, 9);
        }
        public static string CachedString209()
        {
            return StringCache[209] ?? Decode(209, 8859, 19);
        }
        public static string CachedString210()
        {
            return StringCache[210] ?? Decode(210, 8878, 11);
        }
        /// <summary>
        /// Bytes 8889 to 8914, since 8889 + 26 = 8915.
        /// </summary>
        public static string CachedString211()
        {
            return StringCache[211] ?? Decode(211, 8889, 26);
        }
        public static string CachedString212()
        {
            return StringCache[212] ?? Decode(212, 8915, 7);
        }
        public static string CachedString213()
        {
            return StringCache[213] ?? Decode(213, 8922, 18);
        }
        public static string CachedString214()
        {
            return StringCache[214] ?? Decode(214, 8940, 11);
        }
        public static string CachedString215()
        {
            return StringCache[215] ?? Decode(215, 8951, 19);
        }
        public static string CachedString216()
        {
            return StringCache[216] ?? Decode(216, 8970, 9);
        }
        public static string CachedString217()
        {
            return StringCache[217] ?? Decode(217, 8979, 24);
        }
        public static string CachedString218()
        {
            return StringCache[218] ?? Decode(218, 9003, 12);
        }
        public static string CachedString219()
        {
            return StringCache[219] ?? Decode(219, 9015, 21);
        }
        public static string CachedString220()
        {
            return StringCache[220] ?? Decode(220, 9036, 11);
        }
        public static string CachedString221()
        {
            return StringCache[221] ?? Decode(221, 9047, 25);
        }
        public static string CachedString222()
        {
            return StringCache[222] ?? Decode(222, 9072, 11);
        }
        public static string CachedString223()
        {
            return StringCache[223] ?? Decode(223, 9083, 20);
        }
        public static string CachedString224()
        {
            return StringCache[224] ?? Decode(224, 9103, 8);
        }
        public static string CachedString225()
        {
            return StringCache[225] ?? Decode(225, 9111, 25);
        }
        public static string CachedString226()
        {
            return StringCache[226] ?? Decode(226, 9136, 9);
        }
        public static string CachedString227()
        {
            return StringCache[227] ?? Decode(227, 9145, 20);
        }
        public static string CachedString228()
        {
            return StringCache[228] ?? Decode(228, 9165, 12);
        }
        public static string CachedString229()
        {
            return StringCache[229] ?? Decode(229, 9177, 15);
        }
        public static string CachedString230()
        {
            return StringCache[230] ?? Decode(230, 9192, 11);
        }
        public static string CachedString231()
        {
            return StringCache[231] ?? Decode(231, 9203, 21);
        }
        public static string CachedString232()
        {
            return StringCache[232] ?? Decode(232, 9224, 11);
        }
        public static string CachedString233()
        {
            return StringCache[233] ?? Decode(233, 9235, 16);
        }
        public static string CachedString234()
        {
            return StringCache[234] ?? Decode(234, 9251, 12);
        }
        /// <summary>
        /// Bytes 9263 to 9298, 36 bytes.
        /// </summary>
        public static string CachedString235()
        {
            return StringCache[235] ?? Decode(235, 9263, 36);
        }
        public static string CachedString236()
        {
            return StringCache[236] ?? Decode(236, 9299, 11);
        }
        public static string CachedString237()
        {
            return StringCache[237] ?? Decode(237, 9310, 7);
        }
        public static string CachedString238()
        {
            return StringCache[238] ?? Decode(238, 9317, 19);
        }
        public static string CachedString239()
        {
            return StringCache[239] ?? Decode(239, 9336, 3);
        }
        public static string CachedString240()
        {
            return StringCache[240] ?? Decode(240, 9339, 5);
        }
        public static string CachedString241()
        {
            return StringCache[241] ?? Decode(241, 9344, 5);
        }
        public static string CachedString242()
        {
            return StringCache[242] ?? Decode(242, 9349, 11);
        }
        /// <summary>
        /// Bytes 9360 to 9392, since 9360 + 33 = 9393.
        /// </summary>
        public static string CachedString243()
        {
            return StringCache[243] ?? Decode(243, 9360, 33);
        }
        public static string CachedString244()
        {
            return StringCache[244] ?? Decode(244, 9393, 19);
        }
        /// <summary>
        /// Byte 9412 alone. Entry 246 is also a single byte and follows at 9413.
        /// </summary>
        public static string CachedString245()
        {
            return StringCache[245] ?? Decode(245, 9412, 1);
        }
        /// <summary>
        /// Byte 9413 alone. It decodes to one character, U+FFFD when the byte is 0x80 or above.
        /// </summary>
        public static string CachedString246()
        {
            return StringCache[246] ?? Decode(246, 9413, 1);
        }
        public static string CachedString247()
        {
            return StringCache[247] ?? Decode(247, 9414, 11);
        }
        public static string CachedString248()
        {
            return StringCache[248] ?? Decode(248, 9425, 19);
        }
        public static string CachedString249()
        {
            return StringCache[249] ?? Decode(249, 9444, 3);
        }
        public static string CachedString250()
        {
            return StringCache[250] ?? Decode(250, 9447, 7);
        }
        /// <summary>
        /// Byte 9454 alone, followed by entry 252 at 9455.
        /// </summary>
        public static string CachedString251()
        {
            return StringCache[251] ?? Decode(251, 9454, 1);
        }
        public static string CachedString252()
        {
            return StringCache[252] ?? Decode(252, 9455, 23);
        }
        /// <summary>
        /// Bytes 9478 to 9528, since 9478 + 51 = 9529.
        /// </summary>
        public static string CachedString253()
        {
            return StringCache[253] ?? Decode(253, 9478, 51);
        }
        public static string CachedString254()
        {
            return StringCache[254] ?? Decode(254, 9529, 14);
        }
        public static string CachedString255()
        {
            return StringCache[255] ?? Decode(255, 9543, 18);
        }
        public static string CachedString256()
        {
            return StringCache[256] ?? Decode(256, 9561, 10);
        }
        public static string CachedString257()
        {
            return StringCache[257] ?? Decode(257, 9571, 15);
        }
        public static string CachedString258()
        {
            return StringCache[258] ?? Decode(258, 9586, 8);
        }
        public static string CachedString259()
        {
            return StringCache[259] ?? Decode(259, 9594, 5);
        }
        public static string CachedString260()
        {
            return StringCache[260] ?? Decode(260, 9599, 21);
        }
        /// <summary>
        /// Bytes 9620 to 9650, 31 bytes.
        /// </summary>
        public static string CachedString261()
        {
            return StringCache[261] ?? Decode(261, 9620, 31);
        }
        public static string CachedString262()
        {
            return StringCache[262] ?? Decode(262, 9651, 13);
        }
        public static string CachedString263()
        {
            return StringCache[263] ?? Decode(263, 9664, 22);
        }
        public static string CachedString264()
        {
            return StringCache[264] ?? Decode(264, 9686, 7);
        }
        public static string CachedString265()
        {
            return StringCache[265] ?? Decode(265, 9693, 17);
        }
        public static string CachedString266()
        {
            return StringCache[266] ?? Decode(266, 9710, 13);
        }
        public static string CachedString267()
        {
            return StringCache[267] ?? Decode(267, 9723, 17);
        }
        public static string CachedString268()
        {
            return StringCache[268] ?? Decode(268, 9740, 17);
        }
        public static string CachedString269()
        {
            return StringCache[269] ?? Decode(269, 9757, 14);
        }
        /// <summary>
        /// Bytes 9771 to 9821, 51 bytes, since 9771 + 51 = 9822.
        /// </summary>
        public static string CachedString270()
        {
            return StringCache[270] ?? Decode(270, 9771, 51);
        }
        public static string CachedString271()
        {
            return StringCache[271] ?? Decode(271, 9822, 3);
        }
        public static string CachedString272()
        {
            return StringCache[272] ?? Decode(272, 9825, 6);
        }
        /// <summary>
        /// Bytes 9831 to 9867, since 9831 + 37 = 9868.
        /// </summary>
        public static string CachedString273()
        {
            return StringCache[273] ?? Decode(273, 9831, 37);
        }
        public static string CachedString274()
        {
            return StringCache[274] ?? Decode(274, 9868, 12);
        }
        /// <summary>
        /// Bytes 9880 to 9921, 42 bytes.
        /// </summary>
        public static string CachedString275()
        {
            return StringCache[275] ?? Decode(275, 9880, 42);
        }
        public static string CachedString276()
        {
            return StringCache[276] ?? Decode(276, 9922, 8);
        }
        /// <summary>
        /// Bytes 9930 to 10001, since 9930 + 72 = 10002.
        /// </summary>
        public static string CachedString277()
        {
            return StringCache[277] ?? Decode(277, 9930, 72);
        }
        /// <summary>
        /// Bytes 10002 to 10004, 3 bytes.
        /// </summary>
        public static string CachedString278()
        {
            return StringCache[278] ?? Decode(278, 10002, 3);
        }
        public static string CachedString279()
        {
            return StringCache[279] ?? Decode(279, 10005, 19);
        }
        public static string CachedString280()
        {
            return StringCache[280] ?? Decode(280, 10024, 12);
        }
        public static string CachedString281()
        {
            return StringCache[281] ?? Decode(281, 10036, 3);
        }
        public static string CachedString282()
        {
            return StringCache[282] ?? Decode(282, 10039, 16);
        }
        public static string CachedString283()
        {
            return StringCache[283] ?? Decode(283, 10055, 3);
        }
        /// <summary>
        /// Bytes 10058 to 10088, since 10058 + 31 = 10089.
        /// </summary>
        public static string CachedString284()
        {
            return StringCache[284] ?? Decode(284, 10058, 31);
        }
        /// <summary>
        /// Byte 10089 alone.
        /// </summary>
        public static string CachedString285()
        {
            return StringCache[285] ?? Decode(285, 10089, 1);
        }
        public static string CachedString286()
        {
            return StringCache[286] ?? Decode(286, 10090, 4);
        }
        public static string CachedString287()
        {
            return StringCache[287] ?? Decode(287, 10094, 5);
        }
        public static string CachedString288()
        {
            return StringCache[288] ?? Decode(288, 10099, 5);
        }
        public static string CachedString289()
        {
            return StringCache[289] ?? Decode(289, 10104, 3);
        }
        /// <summary>
        /// Bytes 10107 to 10134, 28 bytes.
        /// </summary>
        public static string CachedString290()
        {
            return StringCache[290] ?? Decode(290, 10107, 28);
        }
        /// <summary>
        /// Bytes 10135 to 10159, since 10135 + 25 = 10160.
        /// </summary>
        public static string CachedString291()
        {
            return StringCache[291] ?? Decode(291, 10135, 25);
        }
        public static string CachedString292()
        {
            return StringCache[292] ?? Decode(292, 10160, 10);
        }
        public static string CachedString293()
        {
            return StringCache[293] ?? Decode(293, 10170, 15);
        }
        /// <summary>
        /// Bytes 10185 to 10212, 28 bytes.
        /// </summary>
        public static string CachedString294()
        {
            return StringCache[294] ?? Decode(294, 10185, 28);
        }
        public static string CachedString295()
        {
            return StringCache[295] ?? Decode(295, 10213, 4);
        }
        public static string CachedString296()
        {
            return StringCache[296] ?? Decode(296, 10217, 7);
        }
        /// <summary>
        /// Byte 10224 alone, the last one-byte entry in the table.
        /// </summary>
        public static string CachedString297()
        {
            return StringCache[297] ?? Decode(297, 10224, 1);
        }
        public static string CachedString298()
        {
            return StringCache[298] ?? Decode(298, 10225, 8);
        }
        public static string CachedString299()
        {
            return StringCache[299] ?? Decode(299, 10233, 13);
        }
        /// <summary>
        /// Bytes 10246 to 10257, since 10246 + 12 = 10258.
        /// </summary>
        public static string CachedString300()
        {
            return StringCache[300] ?? Decode(300, 10246, 12);
        }
        public static string CachedString301()
        {
            return StringCache[301] ?? Decode(301, 10258, 6);
        }
        public static string CachedString302()
        {
            return StringCache[302] ?? Decode(302, 10264, 6);
        }
        public static string CachedString303()
        {
            return StringCache[303] ?? Decode(303, 10270, 8);
        }
        public static string CachedString304()
        {
            return StringCache[304] ?? Decode(304, 10278, 5);
        }
        public static string CachedString305()
        {
            return StringCache[305] ?? Decode(305, 10283, 10);
        }
        public static string CachedString306()
        {
            return StringCache[306] ?? Decode(306, 10293, 12);
        }
        public static string CachedString307()
        {
            return StringCache[307] ?? Decode(307, 10305, 10);
        }
        public static string CachedString308()
        {
            return StringCache[308] ?? Decode(308, 10315, 16);
        }
        public static string CachedString309()
        {
            return StringCache[309] ?? Decode(309, 10331, 10);
        }
        public static string CachedString310()
        {
            return StringCache[310] ?? Decode(310, 10341, 17);
        }
        public static string CachedString311()
        {
            return StringCache[311] ?? Decode(311, 10358, 3);
        }
        public static string CachedString312()
        {
            return StringCache[312] ?? Decode(312, 10361, 6);
        }
        public static string CachedString313()
        {
            return StringCache[313] ?? Decode(313, 10367, 12);
        }
        public static string CachedString314()
        {
            return StringCache[314] ?? Decode(314, 10379, 3);
        }
        public static string CachedString315()
        {
            return StringCache[315] ?? Decode(315, 10382, 4);
        }
        public static string CachedString316()
        {
            return StringCache[316] ?? Decode(316, 10386, 6);
        }
        public static string CachedString317()
        {
            return StringCache[317] ?? Decode(317, 10392, 9);
        }
        public static string CachedString318()
        {
            return StringCache[318] ?? Decode(318, 10401, 12);
        }
        /// <summary>
        /// Bytes 10413 to 10467, 55 bytes.
        /// </summary>
        public static string CachedString319()
        {
            return StringCache[319] ?? Decode(319, 10413, 55);
        }
        public static string CachedString320()
        {
            return StringCache[320] ?? Decode(320, 10468, 9);
        }
        public static string CachedString321()
        {
            return StringCache[321] ?? Decode(321, 10477, 12);
        }
        public static string CachedString322()
        {
            return StringCache[322] ?? Decode(322, 10489, 16);
        }
        public static string CachedString323()
        {
            return StringCache[323] ?? Decode(323, 10505, 19);
        }
        public static string CachedString324()
        {
            return StringCache[324] ?? Decode(324, 10524, 4);
        }
        public static string CachedString325()
        {
            return StringCache[325] ?? Decode(325, 10528, 3);
        }
        public static string CachedString326()
        {
            return StringCache[326] ?? Decode(326, 10531, 7);
        }
        public static string CachedString327()
        {
            return StringCache[327] ?? Decode(327, 10538, 9);
        }
        /// <summary>
        /// Bytes 10547 to 10564, 18 bytes. Entry 329 is also 18 bytes and starts at 10565.
        /// </summary>
        public static string CachedString328()
        {
            return StringCache[328] ?? Decode(328, 10547, 18);
        }
        /// <summary>
        /// Bytes 10565 to 10582, since 10565 + 18 = 10583.
        /// </summary>
        public static string CachedString329()
        {
            return StringCache[329] ?? Decode(329, 10565, 18);
        }
        public static string CachedString330()
        {
            return StringCache[330] ?? Decode(330, 10583, 11);
        }
        public static string CachedString331()
        {
            return StringCache[331] ?? Decode(331, 10594, 14);
        }
        public static string CachedString332()
        {
            return StringCache[332] ?? Decode(332, 10608, 7);
        }
        public static string CachedString333()
        {
            return StringCache[333] ?? Decode(333, 10615, 7);
        }
        public static string CachedString334()
        {
            return StringCache[334] ?? Decode(334, 10622, 5);
        }
        public static string CachedString335()
        {
            return StringCache[335] ?? Decode(335, 10627, 8);
        }
        public static string CachedString336()
        {
            return StringCache[336] ?? Decode(336, 10635, 10);
        }
        public static string CachedString337()
        {
            return StringCache[337] ?? Decode(337, 10645, 10);
        }
        public static string CachedString338()
        {
            return StringCache[338] ?? Decode(338, 10655, 11);
        }
        public static string CachedString339()
        {
            return StringCache[339] ?? Decode(339, 10666, 11);
        }
        public static string CachedString340()
        {
            return StringCache[340] ?? Decode(340, 10677, 4);
        }
        /// <summary>
        /// Bytes 10681 to 10726, 46 bytes.
        /// </summary>
        public static string CachedString341()
        {
            return StringCache[341] ?? Decode(341, 10681, 46);
        }
        public static string CachedString342()
        {
            return StringCache[342] ?? Decode(342, 10727, 16);
        }
        public static string CachedString343()
        {
            return StringCache[343] ?? Decode(343, 10743, 10);
        }
        public static string CachedString344()
        {
            return StringCache[344] ?? Decode(344, 10753, 17);
        }
        /// <summary>
        /// Bytes 10770 to 10795, since 10770 + 26 = 10796.
        /// </summary>
        public static string CachedString345()
        {
            return StringCache[345] ?? Decode(345, 10770, 26);
        }
        public static string CachedString346()
        {
            return StringCache[346] ?? Decode(346, 10796, 12);
        }
        /// <summary>
        /// Bytes 10808 to 10878, 71 bytes.
        /// </summary>
        public static string CachedString347()
        {
            return StringCache[347] ?? Decode(347, 10808, 71);
        }
        public static string CachedString348()
        {
            return StringCache[348] ?? Decode(348, 10879, 11);
        }
        /// <summary>
        /// Bytes 10890 to 10967, since 10890 + 78 = 10968.
        /// </summary>
        public static string CachedString349()
        {
            return StringCache[349] ?? Decode(349, 10890, 78);
        }
        /// <summary>
        /// Bytes 10968 to 10970, 3 bytes.
        /// </summary>
        public static string CachedString350()
        {
            return StringCache[350] ?? Decode(350, 10968, 3);
        }
        /// <summary>
        /// Bytes 10971 to 11084, 114 bytes, the last long range in the table.
        /// </summary>
        public static string CachedString351()
        {
            return StringCache[351] ?? Decode(351, 10971, 114);
        }
        /// <summary>
        /// Bytes 11085 to 11087, since 11085 + 3 = 11088.
        /// </summary>
        public static string CachedString352()
        {
            return StringCache[352] ?? Decode(352, 11085, 3);
        }
        public static string CachedString353()
        {
            return StringCache[353] ?? Decode(353, 11088, 4);
        }
        public static string CachedString354()
        {
            return StringCache[354] ?? Decode(354, 11092, 3);
        }
        public static string CachedString355()
        {
            return StringCache[355] ?? Decode(355, 11095, 17);
        }
        public static string CachedString356()
        {
            return StringCache[356] ?? Decode(356, 11112, 8);
        }
        public static string CachedString357()
        {
            return StringCache[357] ?? Decode(357, 11120, 11);
        }
        public static string CachedString358()
        {
            return StringCache[358] ?? Decode(358, 11131, 6);
        }
        public static string CachedString359()
        {
            return StringCache[359] ?? Decode(359, 11137, 10);
        }
        public static string CachedString360()
        {
            return StringCache[360] ?? Decode(360, 11147, 16);
        }
        public static string CachedString361()
        {
            return StringCache[361] ?? Decode(361, 11163, 14);
        }
        public static string CachedString362()
        {
            return StringCache[362] ?? Decode(362, 11177, 13);
        }
        public static string CachedString363()
        {
            return StringCache[363] ?? Decode(363, 11190, 4);
        }
        public static string CachedString364()
        {
            return StringCache[364] ?? Decode(364, 11194, 8);
        }
        public static string CachedString365()
        {
            return StringCache[365] ?? Decode(365, 11202, 3);
        }
        public static string CachedString366()
        {
            return StringCache[366] ?? Decode(366, 11205, 16);
        }
        /// <summary>
        /// Bytes 11221 to 11240, 20 bytes.
        /// </summary>
        public static string CachedString367()
        {
            return StringCache[367] ?? Decode(367, 11221, 20);
        }
        public static string CachedString368()
        {
            return StringCache[368] ?? Decode(368, 11241, 16);
        }
        public static string CachedString369()
        {
            return StringCache[369] ?? Decode(369, 11257, 17);
        }
        /// <summary>
        /// Bytes 11274 to 11288, since 11274 + 15 = 11289.
        /// </summary>
        public static string CachedString370()
        {
            return StringCache[370] ?? Decode(370, 11274, 15);
        }
        /// <summary>
        /// Bytes 11289 to 11292, 4 bytes.
        /// </summary>
        public static string CachedString371()
        {
            return StringCache[371] ?? Decode(371, 11289, 4);
        }
        /// <summary>
        /// Bytes 11293 to 11296, 4 bytes. It ends at 11297, where entry 373 begins.
        /// </summary>
        public static string CachedString372()
        {
            return StringCache[372] ?? Decode(372, 11293, 4);
        }
        public static string CachedString373()
        {
            // This is the last entry. 11297 + 4 = 11301 is the minimum length EncodedBytes must
            // have.
            return StringCache[373] ?? Decode(373, 11297, 4);
        }
        /// <summary>
        /// No byte range is known for the accessors below, so each returns its slot as is.
        /// CachedStringN reads slot N; the named accessors read slots 2066 to 2565.
        /// </summary>
        public static string CachedString374()
        {
            // Returns null unless some code has stored a string into StringCache[374], because
            // nothing in this class writes any slot above 373. Calling a member such as Length on
            // that null throws NullReferenceException, while string concatenation treats it as
            // empty.
            return StringCache[374];
        }
        /// <summary>
        /// Reads slot 375 with no null check and no fallback. Each call returns whatever reference
        /// is in the slot at that moment, so a later assignment to StringCache[375] shows up on the
        /// next call.
        /// </summary>
        public static string CachedString375()
        {
            return StringCache[375];
        }
        public static string CachedString376()
        {
            return StringCache[376];
        }
        public static string CachedString377()
        {
            return StringCache[377];
        }
        public static string CachedString378()
        {
            return StringCache[378];
        }
        public static string CachedString379()
        {
            return StringCache[379];
        }
        public static string CachedString380()
        {
            return StringCache[380];
        }
        public static string CachedString381()
        {
            return StringCache[381];
        }
        public static string CachedString382()
        {
            return StringCache[382];
        }
        public static string CachedString383()
        {
            return StringCache[383];
        }
        public static string CachedString384()
        {
            return StringCache[384];
        }
        public static string CachedString385()
        {
            return StringCache[385];
        }
        public static string CachedString386()
        {
            return StringCache[386];
        }
        public static string CachedString387()
        {
            return StringCache[387];
        }
        public static string CachedString388()
        {
            return StringCache[388];
        }
        public static string CachedString389()
        {
            return StringCache[389];
        }
        public static string CachedString390()
        {
            return StringCache[390];
        }
        public static string CachedString391()
        {
            return StringCache[391];
        }
        public static string CachedString392()
        {
            return StringCache[392];
        }
        public static string CachedString393()
        {
            return StringCache[393];
        }
        public static string CachedString394()
        {
            return StringCache[394];
        }
        public static string CachedString395()
        {
            return StringCache[395];
        }
        public static string CachedString396()
        {
            return StringCache[396];
        }
        public static string CachedString397()
        {
            return StringCache[397];
        }
        public static string CachedString398()
        {
            return StringCache[398];
        }
        public static string CachedString399()
        {
            return StringCache[399];
        }
        public static string CachedString400()
        {
            return StringCache[400];
        }
        public static string CachedString401()
        {
            return StringCache[401];
        }
        public static string CachedString402()
        {
            return StringCache[402];
        }
        public static string CachedString403()
        {
            return StringCache[403];
        }
        public static string CachedString404()
        {
            return StringCache[404];
        }
        public static string CachedString405()
        {
            return StringCache[405];
        }
        public static string CachedString406()
        {
            return StringCache[406];
        }
        public static string CachedString407()
        {
            return StringCache[407];
        }
        public static string CachedString408()
        {
            return StringCache[408];
        }
        public static string CachedString409()
        {
            return StringCache[409];
        }
        public static string CachedString410()
        {
            return StringCache[410];
        }
        /// <summary>
        /// Reads slot 411. The next accessor reads slot 415, so slots 412 to 414 can be reached
        /// only by indexing StringCache directly.
        /// </summary>
        public static string CachedString411()
        {
            return StringCache[411];
        }
        /// <summary>
        /// Slot 415. The array indexing itself checks the bounds; 415 lies below the array length
        /// of 2566, so this read cannot throw unless StringCache is replaced with a shorter array.
        /// </summary>
        public static string CachedString415()
        {
            return StringCache[415];
        }
        public static string CachedString416()
        {
            return StringCache[416];
        }
        public static string CachedString417()
        {
            return StringCache[417];
        }
        /// <summary>
        /// Slot 420. The accessor before it reads 417, so slots 418 and 419 have no accessor in
        /// this class.
        /// </summary>
        public static string CachedString420()
        {
            return StringCache[420];
        }
        public static string CachedString421()
        {
            return StringCache[421];
        }
        /// <summary>
        /// Slot 424, after slot 421. The slots in between are reached only through the array.
        /// </summary>
        public static string CachedString424()
        {
            return StringCache[424];
        }
        public static string CachedString426()
        {
            return StringCache[426];
        }
        public static string CachedString427()
        {
            return StringCache[427];
        }
        public static string CachedString428()
        {
            return StringCache[428];
        }
        public static string CachedString429()
        {
            return StringCache[429];
        }
        public static string CachedString431()
        {
            return StringCache[431];
        }
        public static string CachedString435()
        {
            return StringCache[435];
        }
        public static string CachedString436()
        {
            return StringCache[436];
        }
        public static string CachedString437()
        {
            return StringCache[437];
        }
        public static string CachedString438()
        {
            return StringCache[438];
        }
        public static string CachedString439()
        {
            return StringCache[439];
        }
        public static string CachedString440()
        {
            return StringCache[440];
        }
        public static string CachedString441()
        {
            return StringCache[441];
        }
        public static string CachedString442()
        {
            return StringCache[442];
        }
        public static string CachedString443()
        {
            return StringCache[443];
        }
        public static string CachedString444()
        {
            return StringCache[444];
        }
        public static string CachedString445()
        {
            return StringCache[445];
        }
        public static string CachedString446()
        {
            return StringCache[446];
        }
        public static string CachedString447()
        {
            return StringCache[447];
        }
        /// <summary>
        /// Slot 471. The previous accessor read 447, so slots 448 to 470 have no accessor here.
        /// </summary>
        public static string CachedString471()
        {
            return StringCache[471];
        }
        public static string CachedString476()
        {
            return StringCache[476];
        }
        public static string CachedString480()
        {
            return StringCache[480];
        }
        public static string CachedString485()
        {
            return StringCache[485];
        }
        public static string CachedString486()
        {
            return StringCache[486];
        }
        public static string CachedString487()
        {
            return StringCache[487];
        }
        public static string CachedString488()
        {
            return StringCache[488];
        }
        public static string CachedString489()
        {
            return StringCache[489];
        }
        public static string CachedString490()
        {
            return StringCache[490];
        }
        public static string CachedString491()
        {
            return StringCache[491];
        }
        public static string CachedString492()
        {
            return StringCache[492];
        }
        public static string CachedString493()
        {
            return StringCache[493];
        }
        public static string CachedString494()
        {
            return StringCache[494];
        }
        public static string CachedString495()
        {
            return StringCache[495];
        }
        public static string CachedString496()
        {
            return StringCache[496];
        }
        public static string CachedString497()
        {
            return StringCache[497];
        }
        public static string CachedString498()
        {
            return StringCache[498];
        }
        public static string CachedString499()
        {
            return StringCache[499];
        }
        public static string CachedString500()
        {
            return StringCache[500];
        }
        public static string CachedString501()
        {
            return StringCache[501];
        }
        public static string CachedString502()
        {
            return StringCache[502];
        }
        public static string CachedString503()
        {
            return StringCache[503];
        }
        public static string CachedString504()
        {
            return StringCache[504];
        }
        public static string CachedString505()
        {
            return StringCache[505];
        }
        public static string CachedString506()
        {
            return StringCache[506];
        }
        public static string CachedString507()
        {
            return StringCache[507];
        }
        public static string CachedString508()
        {
            return StringCache[508];
        }
        public static string CachedString509()
        {
            return StringCache[509];
        }
        public static string CachedString510()
        {
            return StringCache[510];
        }
        public static string CachedString511()
        {
            return StringCache[511];
        }
        public static string CachedString512()
        {
            return StringCache[512];
        }
        public static string CachedString513()
        {
            return StringCache[513];
        }
        public static string CachedString514()
        {
            return StringCache[514];
        }
        public static string CachedString515()
        {
            return StringCache[515];
        }
        public static string CachedString516()
        {
            return StringCache[516];
        }
        public static string CachedString517()
        {
            return StringCache[517];
        }
        public static string CachedString518()
        {
            return StringCache[518];
        }
        public static string CachedString519()
        {
            return StringCache[519];
        }
        public static string CachedString520()
        {
            return StringCache[520];
        }
        public static string CachedString521()
        {
            return StringCache[521];
        }
        public static string CachedString522()
        {
            return StringCache[522];
        }
        public static string CachedString523()
        {
            return StringCache[523];
        }
        public static string CachedString524()
        {
            return StringCache[524];
        }
        public static string CachedString525()
        {
            return StringCache[525];
        }
        public static string CachedString526()
        {
            return StringCache[526];
        }
        public static string CachedString527()
        {
            return StringCache[527];
        }
        public static string CachedString528()
        {
            return StringCache[528];
        }
        public static string CachedString529()
        {
            return StringCache[529];
        }
        public static string CachedString530()
        {
            return StringCache[530];
        }
        public static string CachedString531()
        {
            return StringCache[531];
        }
        public static string CachedString532()
        {
            return StringCache[532];
        }
        public static string CachedString533()
        {
            return StringCache[533];
        }
        public static string CachedString534()
        {
            return StringCache[534];
        }
        public static string CachedString535()
        {
            return StringCache[535];
        }
        public static string CachedString536()
        {
            return StringCache[536];
        }
        public static string CachedString537()
        {
            return StringCache[537];
        }
        public static string CachedString538()
        {
            return StringCache[538];
        }
        public static string CachedString539()
        {
            return StringCache[539];
        }
        public static string CachedString540()
        {
            return StringCache[540];
        }
        public static string CachedString541()
        {
            return StringCache[541];
        }
        public static string CachedString542()
        {
            return StringCache[542];
        }
        public static string CachedString543()
        {
            return StringCache[543];
        }
        public static string CachedString544()
        {
            return StringCache[544];
        }
        public static string CachedString545()
        {
            return StringCache[545];
        }
        public static string CachedString546()
        {
            return StringCache[546];
        }
        public static string CachedString547()
        {
            return StringCache[547];
        }
        public static string CachedString548()
        {
            return StringCache[548];
        }
        public static string CachedString549()
        {
            return StringCache[549];
        }
        public static string CachedString550()
        {
            return StringCache[550];
        }
        public static string CachedString551()
        {
            return StringCache[551];
        }
        public static string CachedString552()
        {
            return StringCache[552];
        }
        public static string CachedString553()
        {
            return StringCache[553];
        }
        public static string CachedString554()
        {
            return StringCache[554];
        }
        public static string CachedString555()
        {
            return StringCache[555];
        }
        public static string CachedString556()
        {
            return StringCache[556];
        }
        public static string CachedString557()
        {
            return StringCache[557];
        }
        public static string CachedString558()
        {
            return StringCache[558];
        }
        public static string CachedString559()
        {
            return StringCache[559];
        }
        public static string CachedString560()
        {
            return StringCache[560];
        }
        public static string CachedString561()
        {
            return StringCache[561];
        }
        public static string CachedString562()
        {
            return StringCache[562];
        }
        public static string CachedString563()
        {
            return StringCache[563];
        }
        public static string CachedString564()
        {
            return StringCache[564];
        }
        public static string CachedString565()
        {
            return StringCache[565];
        }
        public static string CachedString566()
        {
            return StringCache[566];
        }
        public static string CachedString567()
        {
            return StringCache[567];
        }
        /// <summary>
        /// Slot 570, after slot 567. The run from CachedString485 to CachedString567 reads every
        /// slot in that span, one per method.
        /// </summary>
        public static string CachedString570()
        {
            return StringCache[570];
        }
        public static string CachedString581()
        {
            return StringCache[581];
        }
        public static string CachedString588()
        {
            return StringCache[588];
        }
        public static string CachedString589()
        {
            return StringCache[589];
        }
        public static string CachedString590()
        {
            return StringCache[590];
        }
        public static string CachedString591()
        {
            return StringCache[591];
        }
        public static string CachedString592()
        {
            return StringCache[592];
        }
        public static string CachedString593()
        {
            return StringCache[593];
        }
        public static string CachedString594()
        {
            return StringCache[594];
        }
        public static string CachedString595()
        {
            return StringCache[595];
        }
        public static string CachedString596()
        {
            return StringCache[596];
        }
        public static string CachedString597()
        {
            return StringCache[597];
        }
        public static string CachedString598()
        {
            return StringCache[598];
        }
        public static string CachedString599()
        {
            return StringCache[599];
        }
        public static string CachedString600()
        {
            return StringCache[600];
        }
        public static string CachedString601()
        {
            return StringCache[601];
        }
        public static string CachedString602()
        {
            return StringCache[602];
        }
        public static string CachedString603()
        {
            return StringCache[603];
        }
        public static string CachedString604()
        {
            return StringCache[604];
        }
        public static string CachedString605()
        {
            return StringCache[605];
        }
        public static string CachedString606()
        {
            return StringCache[606];
        }
        /// <summary>
        /// Slot 617. The accessor before it reads 606, leaving slots 607 to 616 without an
        /// accessor.
        /// </summary>
        public static string CachedString617()
        {
            return StringCache[617];
        }
        public static string CachedString632()
        {
            return StringCache[632];
        }
        /// <summary>
        /// Slot 697, after 632.
        /// </summary>
        public static string CachedString697()
        {
            return StringCache[697];
        }
        public static string CachedString702()
        {
            return StringCache[702];
        }
        public static string CachedString749()
        {
            return StringCache[749];
        }
        public static string CachedString750()
        {
            return StringCache[750];
        }
        public static string CachedString751()
        {
            return StringCache[751];
        }
        public static string CachedString752()
        {
            return StringCache[752];
        }
        /// <summary>
        /// Slot 758. The accessor before it reads 752, so slots 753 to 757 are reached only through
        /// the array.
        /// </summary>
        public static string CachedString758()
        {
            return StringCache[758];
        }
        public static string CachedString759()
        {
            return StringCache[759];
        }
        public static string CachedString760()
        {
            return StringCache[760];
        }
        public static string CachedString761()
        {
            return StringCache[761];
        }
        public static string CachedString762()
        {
            return StringCache[762];
        }
        public static string CachedString763()
        {
            return StringCache[763];
        }
        public static string CachedString764()
        {
            return StringCache[764];
        }
        public static string CachedString765()
        {
            return StringCache[765];
        }
        public static string CachedString769()
        {
            return StringCache[769];
        }
        public static string CachedString770()
        {
            return StringCache[770];
        }
        public static string CachedString771()
        {
            return StringCache[771];
        }
        public static string CachedString772()
        {
            return StringCache[772];
        }
        public static string CachedString773()
        {
            return StringCache[773];
        }
        public static string CachedString774()
        {
            return StringCache[774];
        }
        public static string CachedString775()
        {
            return StringCache[775];
        }
        public static string CachedString776()
        {
            return StringCache[776];
        }
        public static string CachedString777()
        {
            return StringCache[777];
        }
        public static string CachedString778()
        {
            return StringCache[778];
        }
        public static string CachedString779()
        {
            return StringCache[779];
        }
        public static string CachedString780()
        {
            return StringCache[780];
        }
        public static string CachedString781()
        {
            return StringCache[781];
        }
        public static string CachedString782()
        {
            return StringCache[782];
        }
        public static string CachedString783()
        {
            return StringCache[783];
        }
        public static string CachedString785()
        {
            return StringCache[785];
        }
        public static string CachedString786()
        {
            return StringCache[786];
        }
        public static string CachedString787()
        {
            return StringCache[787];
        }
        public static string CachedString788()
        {
            return StringCache[788];
        }
        public static string CachedString789()
        {
            return StringCache[789];
        }
        public static string CachedString790()
        {
            return StringCache[790];
        }
        public static string CachedString791()
        {
            return StringCache[791];
        }
        public static string CachedString792()
        {
            return StringCache[792];
        }
        public static string CachedString793()
        {
            return StringCache[793];
        }
        public static string CachedString794()
        {
            return StringCache[794];
        }
        public static string CachedString795()
        {
            return StringCache[795];
        }
        public static string CachedString796()
        {
            return StringCache[796];
        }
        public static string CachedString797()
        {
            return StringCache[797];
        }
        public static string CachedString798()
        {
            return StringCache[798];
        }
        public static string CachedString799()
        {
            return StringCache[799];
        }
        public static string CachedString800()
        {
            return StringCache[800];
        }
        /// <summary>
        /// Slot 805, after 800.
        /// </summary>
        public static string CachedString805()
        {
            return StringCache[805];
        }
        public static string CachedString806()
        {
            return StringCache[806];
        }
        public static string CachedString807()
        {
            return StringCache[807];
        }
        public static string CachedString808()
        {
            return StringCache[808];
        }
        public static string CachedString809()
        {
            return StringCache[809];
        }
        public static string CachedString810()
        {
            return StringCache[810];
        }
        public static string CachedString811()
        {
            return StringCache[811];
        }
        public static string CachedString812()
        {
            return StringCache[812];
        }
        public static string CachedString813()
        {
            return StringCache[813];
        }
        public static string CachedString814()
        {
            return StringCache[814];
        }
        public static string CachedString815()
        {
            return StringCache[815];
        }
        public static string CachedString816()
        {
            return StringCache[816];
        }
        public static string CachedString817()
        {
            return StringCache[817];
        }
        public static string CachedString818()
        {
            return StringCache[818];
        }
        public static string CachedString819()
        {
            return StringCache[819];
        }
        public static string CachedString820()
        {
            return StringCache[820];
        }
        public static string CachedString821()
        {
            return StringCache[821];
        }
        public static string CachedString822()
        {
            return StringCache[822];
        }
        public static string CachedString823()
        {
            return StringCache[823];
        }
        public static string CachedString824()
        {
            return StringCache[824];
        }
        public static string CachedString825()
        {
            return StringCache[825];
        }
        public static string CachedString826()
        {
            return StringCache[826];
        }
        public static string CachedString827()
        {
            return StringCache[827];
        }
        public static string CachedString828()
        {
            return StringCache[828];
        }
        public static string CachedString833()
        {
            return StringCache[833];
        }
        public static string CachedString834()
        {
            return StringCache[834];
        }
        public static string CachedString835()
        {
            return StringCache[835];
        }
        public static string CachedString836()
        {
            return StringCache[836];
        }
        public static string CachedString837()
        {
            return StringCache[837];
        }
        public static string CachedString838()
        {
            return StringCache[838];
        }
        public static string CachedString839()
        {
            return StringCache[839];
        }
        public static string CachedString840()
        {
            return StringCache[840];
        }
        public static string CachedString841()
        {
            return StringCache[841];
        }
        /// <summary>
        /// Slot 860 starts a run of 160 accessors, up to CachedString1019, in which each method
        /// number equals the slot it reads, with no slot skipped.
        /// </summary>
        public static string CachedString860()
        {
            return StringCache[860];
        }
        public static string CachedString861()
        {
            return StringCache[861];
        }
        public static string CachedString862()
        {
            return StringCache[862];
        }
        public static string CachedString863()
        {
            return StringCache[863];
        }
        public static string CachedString864()
        {
            return StringCache[864];
        }
        public static string CachedString865()
        {
            return StringCache[865];
        }
        public static string CachedString866()
        {
            return StringCache[866];
        }
        public static string CachedString867()
        {
            return StringCache[867];
        }
        public static string CachedString868()
        {
            return StringCache[868];
        }
        public static string CachedString869()
        {
            return StringCache[869];
        }
        public static string CachedString870()
        {
            return StringCache[870];
        }
        public static string CachedString871()
        {
            return StringCache[871];
        }
        public static string CachedString872()
        {
            return StringCache[872];
        }
        public static string CachedString873()
        {
            return StringCache[873];
        }
        public static string CachedString874()
        {
            return StringCache[874];
        }
        public static string CachedString875()
        {
            return StringCache[875];
        }
        public static string CachedString876()
        {
            return StringCache[876];
        }
        public static string CachedString877()
        {
            return StringCache[877];
        }
        public static string CachedString878()
        {
            return StringCache[878];
        }
        public static string CachedString879()
        {
            return StringCache[879];
        }
        public static string CachedString880()
        {
            return StringCache[880];
        }
        public static string CachedString881()
        {
            return StringCache[881];
        }
        public static string CachedString882()
        {
            return StringCache[882];
        }
        public static string CachedString883()
        {
            return StringCache[883];
        }
        public static string CachedString884()
        {
            return StringCache[884];
        }
        public static string CachedString885()
        {
            return StringCache[885];
        }
        public static string CachedString886()
        {
            return StringCache[886];
        }
        public static string CachedString887()
        {
            return StringCache[887];
        }
        public static string CachedString888()
        {
            return StringCache[888];
        }
        public static string CachedString889()
        {
            return StringCache[889];
        }
        public static string CachedString890()
        {
            return StringCache[890];
        }
        public static string CachedString891()
        {
            return StringCache[891];
        }
        public static string CachedString892()
        {
            return StringCache[892];
        }
        public static string CachedString893()
        {
            return StringCache[893];
        }
        public static string CachedString894()
        {
            return StringCache[894];
        }
        public static string CachedString895()
        {
            return StringCache[895];
        }
        public static string CachedString896()
        {
            return StringCache[896];
        }
        public static string CachedString897()
        {
            return StringCache[897];
        }
        public static string CachedString898()
        {
            return StringCache[898];
        }
        public static string CachedString899()
        {
            return StringCache[899];
        }
        /// <summary>
        /// Slot 900, in the middle of the unbroken run from 860 to 1019. Like its neighbours, it
        /// returns the slot's current reference, which is null until assigned.
        /// </summary>
        public static string CachedString900()
        {
            return StringCache[900];
        }
        public static string CachedString901()
        {
            return StringCache[901];
        }
        public static string CachedString902()
        {
            return StringCache[902];
        }
        public static string CachedString903()
        {
            return StringCache[903];
        }
        public static string CachedString904()
        {
            return StringCache[904];
        }
        public static string CachedString905()
        {
            return StringCache[905];
        }
        public static string CachedString906()
        {
            return StringCache[906];
        }
        public static string CachedString907()
        {
            return StringCache[907];
        }
        public static string CachedString908()
        {
            return StringCache[908];
        }
        public static string CachedString909()
        {
            return StringCache[909];
        }
        public static string CachedString910()
        {
            return StringCache[910];
        }
        public static string CachedString911()
        {
            return StringCache[911];
        }
        public static string CachedString912()
        {
            return StringCache[912];
        }
        public static string CachedString913()
        {
            return StringCache[913];
        }
        public static string CachedString914()
        {
            return StringCache[914];
        }
        public static string CachedString915()
        {
            return StringCache[915];
        }
        public static string CachedString916()
        {
            return StringCache[916];
        }
        public static string CachedString917()
        {
            return StringCache[917];
        }
        public static string CachedString918()
        {
            return StringCache[918];
        }
        public static string CachedString919()
        {
            return StringCache[919];
        }
        public static string CachedString920()
        {
            return StringCache[920];
        }
        public static string CachedString921()
        {
            return StringCache[921];
        }
        public static string CachedString922()
        {
            return StringCache[922];
        }
        public static string CachedString923()
        {
            return StringCache[923];
        }
        public static string CachedString924()
        {
            return StringCache[924];
        }
        public static string CachedString925()
        {
            return StringCache[925];
        }
        public static string CachedString926()
        {
            return StringCache[926];
        }
        public static string CachedString927()
        {
            return StringCache[927];
        }
        public static string CachedString928()
        {
            return StringCache[928];
        }
        public static string CachedString929()
        {
            return StringCache[929];
        }
        public static string CachedString930()
        {
            return StringCache[930];
        }
        public static string CachedString931()
        {
            return StringCache[931];
        }
        public static string CachedString932()
        {
            return StringCache[932];
        }
        public static string CachedString933()
        {
            return StringCache[933];
        }
        public static string CachedString934()
        {
            return StringCache[934];
        }
        public static string CachedString935()
        {
            return StringCache[935];
        }
        public static string CachedString936()
        {
            return StringCache[936];
        }
        public static string CachedString937()
        {
            return StringCache[937];
        }
        public static string CachedString938()
        {
            return StringCache[938];
        }
        public static string CachedString939()
        {
            return StringCache[939];
        }
        public static string CachedString940()
        {
            return StringCache[940];
        }
        public static string CachedString941()
        {
            return StringCache[941];
        }
        public static string CachedString942()
        {
            return StringCache[942];
        }
        public static string CachedString943()
        {
            return StringCache[943];
        }
        public static string CachedString944()
        {
            return StringCache[944];
        }
        public static string CachedString945()
        {
            return StringCache[945];
        }
        public static string CachedString946()
        {
            return StringCache[946];
        }
        public static string CachedString947()
        {
            return StringCache[947];
        }
        public static string CachedString948()
        {
            return StringCache[948];
        }
        public static string CachedString949()
        {
            return StringCache[949];
        }
        public static string CachedString950()
        {
            return StringCache[950];
        }
        public static string CachedString951()
        {
            return StringCache[951];
        }
        public static string CachedString952()
        {
            return StringCache[952];
        }
        public static string CachedString953()
        {
            return StringCache[953];
        }
        public static string CachedString954()
        {
            return StringCache[954];
        }
        public static string CachedString955()
        {
            return StringCache[955];
        }
        public static string CachedString956()
        {
            return StringCache[956];
        }
        public static string CachedString957()
        {
            return StringCache[957];
        }
        public static string CachedString958()
        {
            return StringCache[958];
        }
        public static string CachedString959()
        {
            return StringCache[959];
        }
        public static string CachedString960()
        {
            return StringCache[960];
        }
        public static string CachedString961()
        {
            return StringCache[961];
        }
        public static string CachedString962()
        {
            return StringCache[962];
        }
        public static string CachedString963()
        {
            return StringCache[963];
        }
        public static string CachedString964()
        {
            return StringCache[964];
        }
        public static string CachedString965()
        {
            return StringCache[965];
        }
        public static string CachedString966()
        {
            return StringCache[966];
        }
        public static string CachedString967()
        {
            return StringCache[967];
        }
        public static string CachedString968()
        {
            return StringCache[968];
        }
        public static string CachedString969()
        {
            return StringCache[969];
        }
        public static string CachedString970()
        {
            return StringCache[970];
        }
        public static string CachedString971()
        {
            return StringCache[971];
        }
        public static string CachedString972()
        {
            return StringCache[972];
        }
        public static string CachedString973()
        {
            return StringCache[973];
        }
        public static string CachedString974()
        {
            return StringCache[974];
        }
        public static string CachedString975()
        {
            return StringCache[975];
        }
        public static string CachedString976()
        {
            return StringCache[976];
        }
        public static string CachedString977()
        {
            return StringCache[977];
        }
        public static string CachedString978()
        {
            return StringCache[978];
        }
        public static string CachedString979()
        {
            return StringCache[979];
        }
        public static string CachedString980()
        {
            return StringCache[980];
        }
        public static string CachedString981()
        {
            return StringCache[981];
        }
        public static string CachedString982()
        {
            return StringCache[982];
        }
        public static string CachedString983()
        {
            return StringCache[983];
        }
        public static string CachedString984()
        {
            return StringCache[984];
        }
        public static string CachedString985()
        {
            return StringCache[985];
        }
        public static string CachedString986()
        {
            return StringCache[986];
        }
        public static string CachedString987()
        {
            return StringCache[987];
        }
        public static string CachedString988()
        {
            return StringCache[988];
        }
        public static string CachedString989()
        {
            return StringCache[989];
        }
        public static string CachedString990()
        {
            return StringCache[990];
        }
        public static string CachedString991()
        {
            return StringCache[991];
        }
        public static string CachedString992()
        {
            return StringCache[992];
        }
        public static string CachedString993()
        {
            return StringCache[993];
        }
        public static string CachedString994()
        {
            return StringCache[994];
        }
        public static string CachedString995()
        {
            return StringCache[995];
        }
        public static string CachedString996()
        {
            return StringCache[996];
        }
        public static string CachedString997()
        {
            return StringCache[997];
        }
        public static string CachedString998()
        {
            return StringCache[998];
        }
        public static string CachedString999()
        {
            return StringCache[999];
        }
        public static string CachedString1000()
        {
            return StringCache[1000];
        }
        public static string CachedString1001()
        {
            return StringCache[1001];
        }
        public static string CachedString1002()
        {
            return StringCache[1002];
        }
        public static string CachedString1003()
        {
            return StringCache[1003];
        }
        public static string CachedString1004()
        {
            return StringCache[1004];
        }
        public static string CachedString1005()
        {
            return StringCache[1005];
        }
        public static string CachedString1006()
        {
            return StringCache[1006];
        }
        public static string CachedString1007()
        {
            return StringCache[1007];
        }
        public static string CachedString1008()
        {
            return StringCache[1008];
        }
        public static string CachedString1009()
        {
            return StringCache[1009];
        }
        public static string CachedString1010()
        {
            return StringCache[1010];
        }
        public static string CachedString1011()
        {
            return StringCache[1011];
        }
        public static string CachedString1012()
        {
            return StringCache[1012];
        }
        public static string CachedString1013()
        {
            return StringCache[1013];
        }
        public static string CachedString1014()
        {
            return StringCache[1014];
        }
        public static string CachedString1015()
        {
            return StringCache[1015];
        }
        public static string CachedString1016()
        {
            return StringCache[1016];
        }
        public static string CachedString1017()
        {
            return StringCache[1017];
        }
        public static string CachedString1018()
        {
            return StringCache[1018];
        }
        public static string CachedString1019()
        {
            return StringCache[1019];
        }
        /// <summary>
        /// Slot 1021. The accessor before it reads 1019, so slot 1020 has no accessor in this
        /// class.
        /// </summary>
        public static string CachedString1021()
        {
            return StringCache[1021];
        }
        /// <summary>
        /// Slot 1032, after 1021.
        /// </summary>
        public static string CachedString1032()
        {
            return StringCache[1032];
        }
        public static string CachedString1033()
        {
            return StringCache[1033];
        }
        public static string CachedString1034()
        {
            return StringCache[1034];
        }
        public static string CachedString1035()
        {
            return StringCache[1035];
        }
        public static string CachedString1036()
        {
            return StringCache[1036];
        }
        public static string CachedString1037()
        {
            return StringCache[1037];
        }
        public static string CachedString1038()
        {
            return StringCache[1038];
        }
        public static string CachedString1039()
        {
            return StringCache[1039];
        }
        public static string CachedString1040()
        {
            return StringCache[1040];
        }
        public static string CachedString1041()
        {
            return StringCache[1041];
        }
        public static string CachedString1042()
        {
            return StringCache[1042];
        }
        public static string CachedString1043()
        {
            return StringCache[1043];
        }
        public static string CachedString1044()
        {
            return StringCache[1044];
        }
        public static string CachedString1045()
        {
            return StringCache[1045];
        }
        public static string CachedString1046()
        {
            return StringCache[1046];
        }
        public static string CachedString1047()
        {
            return StringCache[1047];
        }
        public static string CachedString1048()
        {
            return StringCache[1048];
        }
        public static string CachedString1049()
        {
            return StringCache[1049];
        }
        public static string CachedString1050()
        {
            return StringCache[1050];
        }
        public static string CachedString1051()
        {
            return StringCache[1051];
        }
        public static string CachedString1052()
        {
            return StringCache[1052];
        }
        public static string CachedString1053()
        {
            return StringCache[1053];
        }
        public static string CachedString1054()
        {
            return StringCache[1054];
        }
        public static string CachedString1055()
        {
            return StringCache[1055];
        }
        public static string CachedString1056()
        {
            return StringCache[1056];
        }
        public static string CachedString1057()
        {
            return StringCache[1057];
        }
        public static string CachedString1058()
        {
            return StringCache[1058];
        }
        public static string CachedString1059()
        {
            return StringCache[1059];
        }
        public static string CachedString1060()
        {
            return StringCache[1060];
        }
        public static string CachedString1061()
        {
            return StringCache[1061];
        }
        public static string CachedString1062()
        {
            return StringCache[1062];
        }
        public static string CachedString1063()
        {
            return StringCache[1063];
        }
        /// <summary>
        /// Slot 1097, after slot 1063, the end of the run that began at 1032.
        /// </summary>
        public static string CachedString1097()
        {
            return StringCache[1097];
        }
        public static string CachedString1099()
        {
            return StringCache[1099];
        }
        public static string CachedString1101()
        {
            return StringCache[1101];
        }
        public static string CachedString1105()
        {
            return StringCache[1105];
        }
        public static string CachedString1109()
        {
            return StringCache[1109];
        }
        /// <summary>
        /// Slot 1110 is also returned by DefaultKey. At any moment the two methods return the same
        /// reference, and assigning StringCache[1110] changes what both return.
        /// </summary>
        public static string CachedString1110()
        {
            return StringCache[1110];
        }
        /// <summary>
        /// Slot 1158, after 1110.
        /// </summary>
        public static string CachedString1158()
        {
            return StringCache[1158];
        }
        public static string CachedString1271()
        {
            return StringCache[1271];
        }
        /// <summary>
        /// Slot 1294, which ScopeEverywhereKey also reads, so a value stored here is returned
        /// through both names.
        /// </summary>
        public static string CachedString1294()
        {
            return StringCache[1294];
        }
        public static string CachedString1297()
        {
            return StringCache[1297];
        }
        /// <summary>
        /// Slot 1298, shared with LayerAtBackKey.
        /// </summary>
        public static string CachedString1298()
        {
            return StringCache[1298];
        }
        /// <summary>
        /// Slot 1299, shared with LayerAtopKey. Both return null together until the slot is
        /// assigned.
        /// </summary>
        public static string CachedString1299()
        {
            return StringCache[1299];
        }
        /// <summary>
        /// Slot 1305, which StoreRatingDoneAnswer also returns.
        /// </summary>
        public static string CachedString1305()
        {
            return StringCache[1305];
        }
        public static string CachedString1328()
        {
            return StringCache[1328];
        }
        public static string CachedString1346()
        {
            return StringCache[1346];
        }
        public static string CachedString1347()
        {
            return StringCache[1347];
        }
        public static string CachedString1348()
        {
            return StringCache[1348];
        }
        public static string CachedString1349()
        {
            return StringCache[1349];
        }
        public static string CachedString1350()
        {
            return StringCache[1350];
        }
        public static string CachedString1351()
        {
            return StringCache[1351];
        }
        /// <summary>
        /// Slot 1362, which StoreRatingRatedAnswer also returns.
        /// </summary>
        public static string CachedString1362()
        {
            return StringCache[1362];
        }
        public static string CachedString1363()
        {
            return StringCache[1363];
        }
        public static string CachedString1364()
        {
            return StringCache[1364];
        }
        public static string CachedString1365()
        {
            return StringCache[1365];
        }
        public static string CachedString1366()
        {
            return StringCache[1366];
        }
        public static string CachedString1367()
        {
            return StringCache[1367];
        }
        public static string CachedString1368()
        {
            return StringCache[1368];
        }
        public static string CachedString1369()
        {
            return StringCache[1369];
        }
        public static string CachedString1370()
        {
            return StringCache[1370];
        }
        public static string CachedString1371()
        {
            return StringCache[1371];
        }
        public static string CachedString1372()
        {
            return StringCache[1372];
        }
        public static string CachedString1373()
        {
            return StringCache[1373];
        }
        public static string CachedString1385()
        {
            return StringCache[1385];
        }
        public static string CachedString1388()
        {
            return StringCache[1388];
        }
        public static string CachedString1420()
        {
            return StringCache[1420];
        }
        public static string CachedString1421()
        {
            return StringCache[1421];
        }
        public static string CachedString1422()
        {
            return StringCache[1422];
        }
        public static string CachedString1423()
        {
            return StringCache[1423];
        }
        public static string CachedString1424()
        {
            return StringCache[1424];
        }
        public static string CachedString1425()
        {
            return StringCache[1425];
        }
        public static string CachedString1426()
        {
            return StringCache[1426];
        }
        public static string CachedString1427()
        {
            return StringCache[1427];
        }
        public static string CachedString1428()
        {
            return StringCache[1428];
        }
        public static string CachedString1429()
        {
            return StringCache[1429];
        }
        public static string CachedString1430()
        {
            return StringCache[1430];
        }
        public static string CachedString1431()
        {
            return StringCache[1431];
        }
        public static string CachedString1450()
        {
            return StringCache[1450];
        }
        public static string CachedString1451()
        {
            return StringCache[1451];
        }
        public static string CachedString1452()
        {
            return StringCache[1452];
        }
        public static string CachedString1453()
        {
            return StringCache[1453];
        }
        public static string CachedString1454()
        {
            return StringCache[1454];
        }
        public static string CachedString1455()
        {
            return StringCache[1455];
        }
        public static string CachedString1456()
        {
            return StringCache[1456];
        }
        public static string CachedString1457()
        {
            return StringCache[1457];
        }
        public static string CachedString1458()
        {
            return StringCache[1458];
        }
        public static string CachedString1459()
        {
            return StringCache[1459];
        }
        public static string CachedString1460()
        {
            return StringCache[1460];
        }
        public static string CachedString1461()
        {
            return StringCache[1461];
        }
        public static string CachedString1462()
        {
            return StringCache[1462];
        }
        public static string CachedString1463()
        {
            return StringCache[1463];
        }
        public static string CachedString1464()
        {
            return StringCache[1464];
        }
        public static string CachedString1465()
        {
            return StringCache[1465];
        }
        /// <summary>
        /// Slot 1501, which sits between accessors for 1465 and 1539.
        /// </summary>
        public static string CachedString1501()
        {
            return StringCache[1501];
        }
        public static string CachedString1539()
        {
            return StringCache[1539];
        }
        public static string CachedString1541()
        {
            return StringCache[1541];
        }
        /// <summary>
        /// Slot 1560 starts an unbroken run of 73 accessors, up to 1632, each reading the slot its
        /// number names.
        /// </summary>
        public static string CachedString1560()
        {
            return StringCache[1560];
        }
        public static string CachedString1561()
        {
            return StringCache[1561];
        }
        public static string CachedString1562()
        {
            return StringCache[1562];
        }
        public static string CachedString1563()
        {
            return StringCache[1563];
        }
        public static string CachedString1564()
        {
            return StringCache[1564];
        }
        public static string CachedString1565()
        {
            return StringCache[1565];
        }
        public static string CachedString1566()
        {
            return StringCache[1566];
        }
        public static string CachedString1567()
        {
            return StringCache[1567];
        }
        public static string CachedString1568()
        {
            return StringCache[1568];
        }
        public static string CachedString1569()
        {
            return StringCache[1569];
        }
        public static string CachedString1570()
        {
            return StringCache[1570];
        }
        public static string CachedString1571()
        {
            return StringCache[1571];
        }
        public static string CachedString1572()
        {
            return StringCache[1572];
        }
        public static string CachedString1573()
        {
            return StringCache[1573];
        }
        public static string CachedString1574()
        {
            return StringCache[1574];
        }
        public static string CachedString1575()
        {
            return StringCache[1575];
        }
        public static string CachedString1576()
        {
            return StringCache[1576];
        }
        public static string CachedString1577()
        {
            return StringCache[1577];
        }
        public static string CachedString1578()
        {
            return StringCache[1578];
        }
        public static string CachedString1579()
        {
            return StringCache[1579];
        }
        public static string CachedString1580()
        {
            return StringCache[1580];
        }
        public static string CachedString1581()
        {
            return StringCache[1581];
        }
        public static string CachedString1582()
        {
            return StringCache[1582];
        }
        public static string CachedString1583()
        {
            return StringCache[1583];
        }
        public static string CachedString1584()
        {
            return StringCache[1584];
        }
        public static string CachedString1585()
        {
            return StringCache[1585];
        }
        public static string CachedString1586()
        {
            return StringCache[1586];
        }
        public static string CachedString1587()
        {
            return StringCache[1587];
        }
        public static string CachedString1588()
        {
            return StringCache[1588];
        }
        public static string CachedString1589()
        {
            return StringCache[1589];
        }
        public static string CachedString1590()
        {
            return StringCache[1590];
        }
        public static string CachedString1591()
        {
            return StringCache[1591];
        }
        public static string CachedString1592()
        {
            return StringCache[1592];
        }
        public static string CachedString1593()
        {
            return StringCache[1593];
        }
        public static string CachedString1594()
        {
            return StringCache[1594];
        }
        public static string CachedString1595()
        {
            return StringCache[1595];
        }
        public static string CachedString1596()
        {
            return StringCache[1596];
        }
        public static string CachedString1597()
        {
            return StringCache[1597];
        }
        public static string CachedString1598()
        {
            return StringCache[1598];
        }
        public static string CachedString1599()
        {
            return StringCache[1599];
        }
        public static string CachedString1600()
        {
            return StringCache[1600];
        }
        public static string CachedString1601()
        {
            return StringCache[1601];
        }
        public static string CachedString1602()
        {
            return StringCache[1602];
        }
        public static string CachedString1603()
        {
            return StringCache[1603];
        }
        public static string CachedString1604()
        {
            return StringCache[1604];
        }
        public static string CachedString1605()
        {
            return StringCache[1605];
        }
        public static string CachedString1606()
        {
            return StringCache[1606];
        }
        public static string CachedString1607()
        {
            return StringCache[1607];
        }
        public static string CachedString1608()
        {
            return StringCache[1608];
        }
        public static string CachedString1609()
        {
            return StringCache[1609];
        }
        public static string CachedString1610()
        {
            return StringCache[1610];
        }
        public static string CachedString1611()
        {
            return StringCache[1611];
        }
        public static string CachedString1612()
        {
            return StringCache[1612];
        }
        public static string CachedString1613()
        {
            return StringCache[1613];
        }
        public static string CachedString1614()
        {
            return StringCache[1614];
        }
        public static string CachedString1615()
        {
            return StringCache[1615];
        }
        public static string CachedString1616()
        {
            return StringCache[1616];
        }
        public static string CachedString1617()
        {
            return StringCache[1617];
        }
        public static string CachedString1618()
        {
            return StringCache[1618];
        }
        public static string CachedString1619()
        {
            return StringCache[1619];
        }
        public static string CachedString1620()
        {
            return StringCache[1620];
        }
        public static string CachedString1621()
        {
            return StringCache[1621];
        }
        public static string CachedString1622()
        {
            return StringCache[1622];
        }
        public static string CachedString1623()
        {
            return StringCache[1623];
        }
        public static string CachedString1624()
        {
            return StringCache[1624];
        }
        public static string CachedString1625()
        {
            return StringCache[1625];
        }
        public static string CachedString1626()
        {
            return StringCache[1626];
        }
        public static string CachedString1627()
        {
            return StringCache[1627];
        }
        public static string CachedString1628()
        {
            return StringCache[1628];
        }
        public static string CachedString1629()
        {
            return StringCache[1629];
        }
        public static string CachedString1630()
        {
            return StringCache[1630];
        }
        public static string CachedString1631()
        {
            return StringCache[1631];
        }
        public static string CachedString1632()
        {
            return StringCache[1632];
        }
        public static string CachedString1642()
        {
            return StringCache[1642];
        }
        public static string CachedString1661()
        {
            return StringCache[1661];
        }
        public static string CachedString1662()
        {
            return StringCache[1662];
        }
        public static string CachedString1672()
        {
            return StringCache[1672];
        }
        public static string CachedString1673()
        {
            return StringCache[1673];
        }
        public static string CachedString1674()
        {
            return StringCache[1674];
        }
        public static string CachedString1684()
        {
            return StringCache[1684];
        }
        public static string CachedString1685()
        {
            return StringCache[1685];
        }
        public static string CachedString1686()
        {
            return StringCache[1686];
        }
        public static string CachedString1696()
        {
            return StringCache[1696];
        }
        public static string CachedString1697()
        {
            return StringCache[1697];
        }
        public static string CachedString1698()
        {
            return StringCache[1698];
        }
        public static string CachedString1699()
        {
            return StringCache[1699];
        }
        public static string CachedString1700()
        {
            return StringCache[1700];
        }
        public static string CachedString1701()
        {
            return StringCache[1701];
        }
        /// <summary>
        /// Slot 1712, which QY also reads.
        /// </summary>
        public static string CachedString1712()
        {
            return StringCache[1712];
        }
        public static string CachedString1734()
        {
            return StringCache[1734];
        }
        public static string CachedString1746()
        {
            return StringCache[1746];
        }
        public static string CachedString1747()
        {
            return StringCache[1747];
        }
        public static string CachedString1748()
        {
            return StringCache[1748];
        }
        public static string CachedString1749()
        {
            return StringCache[1749];
        }
        public static string CachedString1750()
        {
            return StringCache[1750];
        }
        public static string CachedString1751()
        {
            return StringCache[1751];
        }
        public static string CachedString1752()
        {
            return StringCache[1752];
        }
        public static string CachedString1753()
        {
            return StringCache[1753];
        }
        public static string CachedString1754()
        {
            return StringCache[1754];
        }
        public static string CachedString1757()
        {
            return StringCache[1757];
        }
        public static string CachedString1762()
        {
            return StringCache[1762];
        }
        public static string CachedString1770()
        {
            return StringCache[1770];
        }
        public static string CachedString1771()
        {
            return StringCache[1771];
        }
        public static string CachedString1772()
        {
            return StringCache[1772];
        }
        public static string CachedString1773()
        {
            return StringCache[1773];
        }
        public static string CachedString1774()
        {
            return StringCache[1774];
        }
        public static string CachedString1775()
        {
            return StringCache[1775];
        }
        public static string CachedString1776()
        {
            return StringCache[1776];
        }
        public static string CachedString1777()
        {
            return StringCache[1777];
        }
        public static string CachedString1778()
        {
            return StringCache[1778];
        }
        public static string CachedString1779()
        {
            return StringCache[1779];
        }
        public static string CachedString1780()
        {
            return StringCache[1780];
        }
        public static string CachedString1781()
        {
            return StringCache[1781];
        }
        public static string CachedString1782()
        {
            return StringCache[1782];
        }
        public static string CachedString1783()
        {
            return StringCache[1783];
        }
        public static string CachedString1784()
        {
            return StringCache[1784];
        }
        public static string CachedString1785()
        {
            return StringCache[1785];
        }
        public static string CachedString1786()
        {
            return StringCache[1786];
        }
        public static string CachedString1787()
        {
            return StringCache[1787];
        }
        public static string CachedString1788()
        {
            return StringCache[1788];
        }
        public static string CachedString1789()
        {
            return StringCache[1789];
        }
        public static string CachedString1790()
        {
            return StringCache[1790];
        }
        public static string CachedString1791()
        {
            return StringCache[1791];
        }
        public static string CachedString1792()
        {
            return StringCache[1792];
        }
        /// <summary>
        /// Slot 1798, which RP also reads.
        /// </summary>
        public static string CachedString1798()
        {
            return StringCache[1798];
        }
        /// <summary>
        /// Slot 1799, which Rp also reads. That method differs from RP only in the case of its
        /// second letter, and the two read adjacent slots, 1799 and 1798.
        /// </summary>
        public static string CachedString1799()
        {
            return StringCache[1799];
        }
        /// <summary>
        /// Slot 1800, which RQ also reads.
        /// </summary>
        public static string CachedString1800()
        {
            return StringCache[1800];
        }
        public static string CachedString1806()
        {
            return StringCache[1806];
        }
        public static string CachedString1807()
        {
            return StringCache[1807];
        }
        public static string CachedString1808()
        {
            return StringCache[1808];
        }
        public static string CachedString1809()
        {
            return StringCache[1809];
        }
        public static string CachedString1810()
        {
            return StringCache[1810];
        }
        public static string CachedString1811()
        {
            return StringCache[1811];
        }
        public static string CachedString1812()
        {
            return StringCache[1812];
        }
        /// <summary>
        /// Slot 1857, after 1812.
        /// </summary>
        public static string CachedString1857()
        {
            return StringCache[1857];
        }
        /// <summary>
        /// Slot 1867 starts an unbroken run up to 1898, 32 accessors reading consecutive slots.
        /// </summary>
        public static string CachedString1867()
        {
            return StringCache[1867];
        }
        public static string CachedString1868()
        {
            return StringCache[1868];
        }
        public static string CachedString1869()
        {
            return StringCache[1869];
        }
        public static string CachedString1870()
        {
            return StringCache[1870];
        }
        public static string CachedString1871()
        {
            return StringCache[1871];
        }
        public static string CachedString1872()
        {
            return StringCache[1872];
        }
        public static string CachedString1873()
        {
            return StringCache[1873];
        }
        public static string CachedString1874()
        {
            return StringCache[1874];
        }
        public static string CachedString1875()
        {
            return StringCache[1875];
        }
        public static string CachedString1876()
        {
            return StringCache[1876];
        }
        public static string CachedString1877()
        {
            return StringCache[1877];
        }
        public static string CachedString1878()
        {
            return StringCache[1878];
        }
        public static string CachedString1879()
        {
            return StringCache[1879];
        }
        public static string CachedString1880()
        {
            return StringCache[1880];
        }
        public static string CachedString1881()
        {
            return StringCache[1881];
        }
        public static string CachedString1882()
        {
            return StringCache[1882];
        }
        public static string CachedString1883()
        {
            return StringCache[1883];
        }
        public static string CachedString1884()
        {
            return StringCache[1884];
        }
        public static string CachedString1885()
        {
            return StringCache[1885];
        }
        public static string CachedString1886()
        {
            return StringCache[1886];
        }
        public static string CachedString1887()
        {
            return StringCache[1887];
        }
        public static string CachedString1888()
        {
            return StringCache[1888];
        }
        public static string CachedString1889()
        {
            return StringCache[1889];
        }
        public static string CachedString1890()
        {
            return StringCache[1890];
        }
        public static string CachedString1891()
        {
            return StringCache[1891];
        }
        public static string CachedString1892()
        {
            return StringCache[1892];
        }
        public static string CachedString1893()
        {
            return StringCache[1893];
        }
        public static string CachedString1894()
        {
            return StringCache[1894];
        }
        public static string CachedString1895()
        {
            return StringCache[1895];
        }
        public static string CachedString1896()
        {
            return StringCache[1896];
        }
        public static string CachedString1897()
        {
            return StringCache[1897];
        }
        public static string CachedString1898()
        {
            return StringCache[1898];
        }
        public static string CachedString1902()
        {
            return StringCache[1902];
        }
        /// <summary>
        /// Slot 1997, after slot 1902.
        /// </summary>
        public static string CachedString1997()
        {
            return StringCache[1997];
        }
        public static string CachedString1998()
        {
            return StringCache[1998];
        }
        public static string CachedString1999()
        {
            return StringCache[1999];
        }
        public static string CachedString2000()
        {
            return StringCache[2000];
        }
        public static string CachedString2001()
        {
            return StringCache[2001];
        }
        /// <summary>
        /// Slot 2030 starts a run that reaches 2041.
        /// </summary>
        public static string CachedString2030()
        {
            return StringCache[2030];
        }
        public static string CachedString2031()
        {
            return StringCache[2031];
        }
        public static string CachedString2032()
        {
            return StringCache[2032];
        }
        public static string CachedString2033()
        {
            return StringCache[2033];
        }
        public static string CachedString2034()
        {
            return StringCache[2034];
        }
        public static string CachedString2035()
        {
            return StringCache[2035];
        }
        public static string CachedString2036()
        {
            return StringCache[2036];
        }
        public static string CachedString2037()
        {
            return StringCache[2037];
        }
        public static string CachedString2038()
        {
            return StringCache[2038];
        }
        public static string CachedString2039()
        {
            return StringCache[2039];
        }
        public static string CachedString2040()
        {
            return StringCache[2040];
        }
        public static string CachedString2041()
        {
            return StringCache[2041];
        }
        /// <summary>
        /// Slot 2049 starts the last numbered run, which ends at 2065.
        /// </summary>
        public static string CachedString2049()
        {
            return StringCache[2049];
        }
        public static string CachedString2050()
        {
            return StringCache[2050];
        }
        public static string CachedString2051()
        {
            return StringCache[2051];
        }
        public static string CachedString2052()
        {
            return StringCache[2052];
        }
        public static string CachedString2053()
        {
            return StringCache[2053];
        }
        public static string CachedString2054()
        {
            return StringCache[2054];
        }
        public static string CachedString2055()
        {
            return StringCache[2055];
        }
        public static string CachedString2056()
        {
            return StringCache[2056];
        }
        public static string CachedString2057()
        {
            return StringCache[2057];
        }
        public static string CachedString2058()
        {
            return StringCache[2058];
        }
        public static string CachedString2059()
        {
            return StringCache[2059];
        }
        public static string CachedString2060()
        {
            return StringCache[2060];
        }
        public static string CachedString2061()
        {
            return StringCache[2061];
        }
        public static string CachedString2062()
        {
            return StringCache[2062];
        }
        public static string CachedString2063()
        {
            return StringCache[2063];
        }
        public static string CachedString2064()
        {
            return StringCache[2064];
        }
        /// <summary>
        /// Slot 2065 is the highest slot read by a CachedStringN method. From here on, accessors
        /// have names instead of numbers, but they read the same way.
        /// </summary>
        public static string CachedString2065()
        {
            return StringCache[2065];
        }
        /// <summary>
        /// Named accessors return slots just as the numbered ones do. This one returns slot 2066,
        /// the slot right after the last numbered accessor, and it is null until assigned.
        /// </summary>
        public static string AlsoOnDevices()
        {
            return StringCache[2066];
        }
        /// <summary>
        /// Slot 2067. Like every named accessor, it never decodes, so it does not depend on
        /// EncodedBytes.
        /// </summary>
        public static string AnyFileFilter()
        {
            return StringCache[2067];
        }
        public static string AppearanceLight()
        {
            return StringCache[2068];
        }
        public static string AutoApplyUpdateValue()
        {
            return StringCache[2069];
        }
        public static string AutoApplyUpdateVariable()
        {
            return StringCache[2070];
        }
        public static string AutoOpen()
        {
            return StringCache[2071];
        }
        public static string BoardChaotic()
        {
            return StringCache[2072];
        }
        public static string BoardChord()
        {
            return StringCache[2073];
        }
        public static string BoardOrdered()
        {
            return StringCache[2074];
        }
        public static string CaptureChord()
        {
            return StringCache[2075];
        }
        public static string CheckForUpdatesButton()
        {
            return StringCache[2076];
        }
        public static string CheckboxChecked()
        {
            return StringCache[2077];
        }
        public static string CheckboxUnchecked()
        {
            return StringCache[2078];
        }
        public static string CheckingForUpdates()
        {
            return StringCache[2079];
        }
        public static string CheckingForUpdatesMessage()
        {
            return StringCache[2080];
        }
        public static string ChecklistSeparator()
        {
            return StringCache[2081];
        }
        public static string ClearReminder()
        {
            return StringCache[2082];
        }
        public static string ClickAMouseButton()
        {
            return StringCache[2083];
        }
        public static string ClickTriggerTurnOff()
        {
            return StringCache[2084];
        }
        public static string ColorAmber()
        {
            return StringCache[2085];
        }
        /// <summary>
        /// Slot 2086, the slot after ColorAmber's 2085. Each colour name and its Hex method read
        /// adjacent slots, but nothing here derives one from the other.
        /// </summary>
        public static string ColorAmberHex()
        {
            return StringCache[2086];
        }
        public static string ColorAutomatic()
        {
            return StringCache[2087];
        }
        public static string ColorCharcoal()
        {
            return StringCache[2088];
        }
        public static string ColorCharcoalHex()
        {
            return StringCache[2089];
        }
        public static string ColorIvory()
        {
            return StringCache[2090];
        }
        public static string ColorIvoryHex()
        {
            return StringCache[2091];
        }
        public static string ColorPeach()
        {
            return StringCache[2092];
        }
        public static string ColorPeachHex()
        {
            return StringCache[2093];
        }
        public static string ColorSky()
        {
            return StringCache[2094];
        }
        public static string ColorSkyHex()
        {
            return StringCache[2095];
        }
        public static string ColorSlate()
        {
            return StringCache[2096];
        }
        public static string ColorSlateHex()
        {
            return StringCache[2097];
        }
        public static string ColumnKeyboard()
        {
            return StringCache[2098];
        }
        public static string ColumnMouse()
        {
            return StringCache[2099];
        }
        public static string CouldntReadImage()
        {
            return StringCache[2100];
        }
        public static string Daily()
        {
            return StringCache[2101];
        }
        public static string DefaultBoardHotkey()
        {
            return StringCache[2102];
        }
        public static string DefaultCaptureHotkey()
        {
            return StringCache[2103];
        }
        public static string DefaultFloatHotkey()
        {
            return StringCache[2104];
        }
        /// <summary>
        /// Slot 2105.
        /// </summary>
        public static string DefaultFontName()
        {
            return StringCache[2105];
        }
        /// <summary>
        /// Returns slot 1110, well below the named range, the same slot that CachedString1110
        /// returns.
        /// </summary>
        public static string DefaultKey()
        {
            return StringCache[1110];
        }
        public static string DefaultStackHotkey()
        {
            return StringCache[2107];
        }
        public static string DefaultTackHotkey()
        {
            return StringCache[2108];
        }
        public static string DeleteSubfolderNotes()
        {
            return StringCache[2109];
        }
        public static string DeleteSubfolderTitle()
        {
            return StringCache[2110];
        }
        public static string DesktopLayerNote()
        {
            return StringCache[2111];
        }
        public static string DocumentScopeNote()
        {
            return StringCache[2112];
        }
        /// <summary>
        /// Slot 2113.
        /// </summary>
        public static string EA()
        {
            return StringCache[2113];
        }
        public static string EC()
        {
            return StringCache[2114];
        }
        public static string Ei()
        {
            return StringCache[2115];
        }
        public static string FY()
        {
            return StringCache[2116];
        }
        public static string FZ()
        {
            return StringCache[2117];
        }
        public static string FileExplorer()
        {
            return StringCache[2118];
        }
        public static string FilesExplanation1()
        {
            return StringCache[2119];
        }
        public static string FilesExplanation2()
        {
            return StringCache[2120];
        }
        public static string FilesNote1()
        {
            return StringCache[2121];
        }
        public static string FilesNote2()
        {
            return StringCache[2122];
        }
        public static string FilesNote3()
        {
            return StringCache[2123];
        }
        public static string FlagColorKey()
        {
            return StringCache[2124];
        }
        public static string FlagColour()
        {
            return StringCache[2125];
        }
        public static string FlagColourOffToggle()
        {
            return StringCache[2126];
        }
        public static string FloatChord()
        {
            return StringCache[2127];
        }
        public static string Fq()
        {
            return StringCache[2128];
        }
        public static string Fs()
        {
            return StringCache[2129];
        }
        public static string Fx()
        {
            return StringCache[2130];
        }
        public static string Fy()
        {
            return StringCache[2131];
        }
        public static string Fz()
        {
            return StringCache[2132];
        }
        public static string GL()
        {
            return StringCache[2133];
        }
        public static string GM()
        {
            return StringCache[2134];
        }
        public static string GN()
        {
            return StringCache[2135];
        }
        public static string GO()
        {
            return StringCache[2136];
        }
        public static string GP()
        {
            return StringCache[2137];
        }
        public static string GR()
        {
            return StringCache[2138];
        }
        public static string GS()
        {
            return StringCache[2139];
        }
        public static string GT()
        {
            return StringCache[2140];
        }
        public static string GV()
        {
            return StringCache[2141];
        }
        public static string GW()
        {
            return StringCache[2142];
        }
        public static string GX()
        {
            return StringCache[2143];
        }
        public static string GY()
        {
            return StringCache[2144];
        }
        public static string GZ()
        {
            return StringCache[2145];
        }
        public static string GetTheNewestNotesIn()
        {
            return StringCache[2146];
        }
        public static string Gl()
        {
            return StringCache[2147];
        }
        public static string Gm()
        {
            return StringCache[2148];
        }
        public static string Gn()
        {
            return StringCache[2149];
        }
        public static string Go()
        {
            return StringCache[2150];
        }
        public static string Gp()
        {
            return StringCache[2151];
        }
        public static string Gq()
        {
            return StringCache[2152];
        }
        public static string Gr()
        {
            return StringCache[2153];
        }
        public static string Gs()
        {
            return StringCache[2154];
        }
        public static string Gt()
        {
            return StringCache[2155];
        }
        public static string Gv()
        {
            return StringCache[2156];
        }
        public static string Gw()
        {
            return StringCache[2157];
        }
        public static string Gx()
        {
            return StringCache[2158];
        }
        public static string Gy()
        {
            return StringCache[2159];
        }
        public static string Gz()
        {
            return StringCache[2160];
        }
        public static string HotkeyExplanation()
        {
            return StringCache[2161];
        }
        public static string HotkeyExplanationMore()
        {
            return StringCache[2162];
        }
        public static string HotkeyInUseHere()
        {
            return StringCache[2163];
        }
        public static string HotkeyIntro()
        {
            return StringCache[2164];
        }
        public static string HotkeysNeedAModifierDotted()
        {
            return StringCache[2165];
        }
        public static string IO()
        {
            return StringCache[2166];
        }
        public static string IconClose()
        {
            return StringCache[2167];
        }
        public static string IconReset()
        {
            return StringCache[2168];
        }
        public static string ImageTextOff()
        {
            return StringCache[2169];
        }
        /// <summary>
        /// Returns slot 2495, the same slot mc returns, rather than the slot next to ImageTextOff's
        /// 2169.
        /// </summary>
        public static string ImageTextOffKey()
        {
            return StringCache[2495];
        }
        public static string ImageTextOn()
        {
            return StringCache[2171];
        }
        /// <summary>
        /// Returns slot 2492, the same slot mC returns.
        /// </summary>
        public static string ImageTextOnKey()
        {
            return StringCache[2492];
        }
        public static string InAnHour()
        {
            return StringCache[2173];
        }
        public static string InThreeHours()
        {
            return StringCache[2174];
        }
        public static string IsTakenByAnotherApp()
        {
            return StringCache[2175];
        }
        public static string JC()
        {
            return StringCache[2176];
        }
        public static string KM()
        {
            return StringCache[2177];
        }
        public static string Km()
        {
            return StringCache[2178];
        }
        public static string Ky()
        {
            return StringCache[2179];
        }
        public static string LA()
        {
            return StringCache[2180];
        }
        public static string LB()
        {
            return StringCache[2181];
        }
        public static string LC()
        {
            return StringCache[2182];
        }
        public static string LD()
        {
            return StringCache[2183];
        }
        public static string LE()
        {
            return StringCache[2184];
        }
        public static string LF()
        {
            return StringCache[2185];
        }
        public static string LG()
        {
            return StringCache[2186];
        }
        public static string LH()
        {
            return StringCache[2187];
        }
        /// <summary>
        /// Slot 2188, which MonthlyKey also returns.
        /// </summary>
        public static string LI()
        {
            return StringCache[2188];
        }
        public static string LJ()
        {
            return StringCache[2189];
        }
        public static string LK()
        {
            return StringCache[2190];
        }
        public static string LL()
        {
            return StringCache[2191];
        }
        public static string LM()
        {
            return StringCache[2192];
        }
        public static string LN()
        {
            return StringCache[2193];
        }
        public static string LO()
        {
            return StringCache[2194];
        }
        public static string LP()
        {
            return StringCache[2195];
        }
        public static string LQ()
        {
            return StringCache[2196];
        }
        public static string LR()
        {
            return StringCache[2197];
        }
        public static string LS()
        {
            return StringCache[2198];
        }
        public static string LT()
        {
            return StringCache[2199];
        }
        public static string LU()
        {
            return StringCache[2200];
        }
        public static string LV()
        {
            return StringCache[2201];
        }
        public static string LW()
        {
            return StringCache[2202];
        }
        public static string LX()
        {
            return StringCache[2203];
        }
        public static string LY()
        {
            return StringCache[2204];
        }
        public static string LZ()
        {
            return StringCache[2205];
        }
        public static string La()
        {
            return StringCache[2206];
        }
        public static string LayerAtBack()
        {
            return StringCache[2207];
        }
        /// <summary>
        /// Returns slot 1298, the same slot as CachedString1298, while LayerAtBack reads 2207.
        /// </summary>
        public static string LayerAtBackKey()
        {
            return StringCache[1298];
        }
        public static string LayerAtop()
        {
            return StringCache[2209];
        }
        /// <summary>
        /// Returns slot 1299, the same slot as CachedString1299.
        /// </summary>
        public static string LayerAtopKey()
        {
            return StringCache[1299];
        }
        public static string Lb()
        {
            return StringCache[2211];
        }
        public static string Lc()
        {
            return StringCache[2212];
        }
        public static string Ld()
        {
            return StringCache[2213];
        }
        public static string Le()
        {
            return StringCache[2214];
        }
        public static string Lf()
        {
            return StringCache[2215];
        }
        public static string Lg()
        {
            return StringCache[2216];
        }
        /// <summary>
        /// Slot 2217, which WeeklyKey also returns.
        /// </summary>
        public static string Lh()
        {
            return StringCache[2217];
        }
        /// <summary>
        /// Slot 2218, which WeekdaysKey also returns.
        /// </summary>
        public static string Li()
        {
            return StringCache[2218];
        }
        public static string LicenseLapsed()
        {
            return StringCache[2219];
        }
        public static string LicenseNeeded()
        {
            return StringCache[2220];
        }
        public static string Lj()
        {
            return StringCache[2221];
        }
        public static string Lk()
        {
            return StringCache[2222];
        }
        public static string Ll()
        {
            return StringCache[2223];
        }
        public static string Lm()
        {
            return StringCache[2224];
        }
        public static string Ln()
        {
            return StringCache[2225];
        }
        public static string Lo()
        {
            return StringCache[2226];
        }
        public static string Lp()
        {
            return StringCache[2227];
        }
        public static string Lq()
        {
            return StringCache[2228];
        }
        public static string Lr()
        {
            return StringCache[2229];
        }
        public static string Ls()
        {
            return StringCache[2230];
        }
        public static string Lt()
        {
            return StringCache[2231];
        }
        public static string Lu()
        {
            return StringCache[2232];
        }
        public static string Lv()
        {
            return StringCache[2233];
        }
        public static string Lw()
        {
            return StringCache[2234];
        }
        public static string Lx()
        {
            return StringCache[2235];
        }
        public static string Ly()
        {
            return StringCache[2236];
        }
        public static string Lz()
        {
            return StringCache[2237];
        }
        public static string Monthly()
        {
            return StringCache[2238];
        }
        /// <summary>
        /// Returns slot 2188, the slot LI also reads, whereas Monthly reads 2238.
        /// </summary>
        public static string MonthlyKey()
        {
            return StringCache[2188];
        }
        public static string MoveIntoThisFolderNote()
        {
            return StringCache[2240];
        }
        public static string MoveIntoThisFolderTitle()
        {
            return StringCache[2241];
        }
        public static string MoveNotesToProject()
        {
            return StringCache[2242];
        }
        /// <summary>
        /// Slot 2243, also returned by TackNoteFolder.
        /// </summary>
        public static string NL()
        {
            return StringCache[2243];
        }
        public static string NM()
        {
            return StringCache[2244];
        }
        public static string NN()
        {
            return StringCache[2245];
        }
        /// <summary>
        /// Slot 2246, also returned by SyncCopy.
        /// </summary>
        public static string NO()
        {
            return StringCache[2246];
        }
        public static string NP()
        {
            return StringCache[2247];
        }
        public static string NQ()
        {
            return StringCache[2248];
        }
        public static string NR()
        {
            return StringCache[2249];
        }
        public static string NS()
        {
            return StringCache[2250];
        }
        public static string NT()
        {
            return StringCache[2251];
        }
        public static string NU()
        {
            return StringCache[2252];
        }
        public static string NV()
        {
            return StringCache[2253];
        }
        public static string NW()
        {
            return StringCache[2254];
        }
        public static string NX()
        {
            return StringCache[2255];
        }
        public static string NY()
        {
            return StringCache[2256];
        }
        public static string NZ()
        {
            return StringCache[2257];
        }
        public static string NewNotesStartInTitle()
        {
            return StringCache[2258];
        }
        public static string NextMonday()
        {
            return StringCache[2259];
        }
        public static string Nl()
        {
            return StringCache[2260];
        }
        public static string Nm()
        {
            return StringCache[2261];
        }
        public static string Nn()
        {
            return StringCache[2262];
        }
        public static string No()
        {
            return StringCache[2263];
        }
        public static string NoRepeat()
        {
            return StringCache[2264];
        }
        public static string Np()
        {
            return StringCache[2265];
        }
        public static string Nq()
        {
            return StringCache[2266];
        }
        public static string Nr()
        {
            return StringCache[2267];
        }
        public static string Ns()
        {
            return StringCache[2268];
        }
        public static string Nt()
        {
            return StringCache[2269];
        }
        public static string Nu()
        {
            return StringCache[2270];
        }
        public static string Nv()
        {
            return StringCache[2271];
        }
        public static string Nw()
        {
            return StringCache[2272];
        }
        public static string Nx()
        {
            return StringCache[2273];
        }
        public static string Ny()
        {
            return StringCache[2274];
        }
        public static string Nz()
        {
            return StringCache[2275];
        }
        public static string OnlyThisDevice()
        {
            return StringCache[2276];
        }
        public static string OptionDefault()
        {
            return StringCache[2277];
        }
        public static string PickTime()
        {
            return StringCache[2278];
        }
        public static string PillsExplained()
        {
            return StringCache[2279];
        }
        public static string PinSizeBig()
        {
            return StringCache[2280];
        }
        public static string PinSizeHuge()
        {
            return StringCache[2281];
        }
        public static string PinSizeMedium()
        {
            return StringCache[2282];
        }
        public static string PinSizeSmall()
        {
            return StringCache[2283];
        }
        public static string PinSizeTiny()
        {
            return StringCache[2284];
        }
        public static string PortableSuffix()
        {
            return StringCache[2285];
        }
        public static string PressAKey()
        {
            return StringCache[2286];
        }
        public static string PressALetterTooDotted()
        {
            return StringCache[2287];
        }
        /// <summary>
        /// Returns slot 1712, shared with CachedString1712. Its neighbour QZ reads 2289.
        /// </summary>
        public static string QY()
        {
            return StringCache[1712];
        }
        public static string QZ()
        {
            return StringCache[2289];
        }
        public static string Qy()
        {
            return StringCache[2290];
        }
        /// <summary>
        /// Returns slot 1798, shared with CachedString1798.
        /// </summary>
        public static string RP()
        {
            return StringCache[1798];
        }
        /// <summary>
        /// Returns slot 1800, shared with CachedString1800, not the slot after RP's 1798.
        /// </summary>
        public static string RQ()
        {
            return StringCache[1800];
        }
        public static string RR()
        {
            return StringCache[2293];
        }
        public static string RS()
        {
            return StringCache[2294];
        }
        public static string ReadImagesNote()
        {
            return StringCache[2295];
        }
        public static string ReopenToApply()
        {
            return StringCache[2296];
        }
        public static string RepeatGroup()
        {
            return StringCache[2297];
        }
        public static string RepeatMenu()
        {
            return StringCache[2298];
        }
        public static string ResetButton()
        {
            return StringCache[2299];
        }
        public static string ResetHotkeyTooltip()
        {
            return StringCache[2300];
        }
        public static string ResetSettingsButton()
        {
            return StringCache[2301];
        }
        public static string ResetThisDeviceMessage()
        {
            return StringCache[2302];
        }
        public static string ResetThisDeviceTitle()
        {
            return StringCache[2303];
        }
        public static string RestartExplained()
        {
            return StringCache[2304];
        }
        public static string RestoreBackupButton()
        {
            return StringCache[2305];
        }
        public static string Restored()
        {
            return StringCache[2306];
        }
        public static string ReviewOpenedLog()
        {
            return StringCache[2307];
        }
        public static string ReviewUrlPrefix()
        {
            return StringCache[2308];
        }
        /// <summary>
        /// Returns slot 1799, shared with CachedString1799.
        /// </summary>
        public static string Rp()
        {
            return StringCache[1799];
        }
        public static string Rq()
        {
            return StringCache[2310];
        }
        public static string Rr()
        {
            return StringCache[2311];
        }
        public static string Rs()
        {
            return StringCache[2312];
        }
        public static string SaveIntoFolder()
        {
            return StringCache[2313];
        }
        public static string ScopeEverywhere()
        {
            return StringCache[2314];
        }
        /// <summary>
        /// Returns slot 1294, the slot CachedString1294 reads, while ScopeEverywhere reads 2314.
        /// </summary>
        public static string ScopeEverywhereKey()
        {
            return StringCache[1294];
        }
        public static string ScopeFollow()
        {
            return StringCache[2316];
        }
        public static string Separator()
        {
            return StringCache[2317];
        }
        public static string SettingsAppearance()
        {
            return StringCache[2318];
        }
        public static string SettingsConfirmEmptyTrash()
        {
            return StringCache[2319];
        }
        public static string SettingsCycleColours()
        {
            return StringCache[2320];
        }
        public static string SettingsDesktop()
        {
            return StringCache[2321];
        }
        public static string SettingsDocuments()
        {
            return StringCache[2322];
        }
        public static string SettingsEssentialDark()
        {
            return StringCache[2323];
        }
        public static string SettingsEssentialLight()
        {
            return StringCache[2324];
        }
        public static string SettingsFollowsSystem()
        {
            return StringCache[2325];
        }
        public static string SettingsHelp()
        {
            return StringCache[2326];
        }
        public static string SettingsLanguage()
        {
            return StringCache[2327];
        }
        public static string SettingsMathEval()
        {
            return StringCache[2328];
        }
        public static string SettingsNewNoteColour()
        {
            return StringCache[2329];
        }
        public static string SettingsNotes()
        {
            return StringCache[2330];
        }
        public static string SettingsOpacity()
        {
            return StringCache[2331];
        }
        public static string SettingsPills()
        {
            return StringCache[2332];
        }
        public static string SettingsPinSize()
        {
            return StringCache[2333];
        }
        public static string SettingsReadImages()
        {
            return StringCache[2334];
        }
        public static string SettingsSaveNotesIn()
        {
            return StringCache[2335];
        }
        public static string SettingsSoftware()
        {
            return StringCache[2336];
        }
        public static string SettingsStartup()
        {
            return StringCache[2337];
        }
        public static string SettingsTabFiles()
        {
            return StringCache[2338];
        }
        public static string SettingsTabHotkeys()
        {
            return StringCache[2339];
        }
        public static string SettingsTabLook()
        {
            return StringCache[2340];
        }
        public static string SettingsTabSync()
        {
            return StringCache[2341];
        }
        public static string SettingsTextColour()
        {
            return StringCache[2342];
        }
        public static string SettingsTitle()
        {
            return StringCache[2343];
        }
        public static string SettingsTodoHotword()
        {
            return StringCache[2344];
        }
        public static string SettingsTurnOff()
        {
            return StringCache[2345];
        }
        public static string SettingsUnlockedNotes()
        {
            return StringCache[2346];
        }
        public static string SettingsWhenSplit()
        {
            return StringCache[2347];
        }
        public static string ShareWhichNotesNote()
        {
            return StringCache[2348];
        }
        public static string ShareWhichNotesTitle()
        {
            return StringCache[2349];
        }
        public static string ShowFormattingBar()
        {
            return StringCache[2350];
        }
        public static string SplitPanelsSideBySide()
        {
            return StringCache[2351];
        }
        public static string SplitWindowBySeam()
        {
            return StringCache[2352];
        }
        public static string StackChord()
        {
            return StringCache[2353];
        }
        public static string StartWithWindows()
        {
            return StringCache[2354];
        }
        public static string StatusAt()
        {
            return StringCache[2355];
        }
        public static string StatusOff()
        {
            return StringCache[2356];
        }
        public static string StatusOn()
        {
            return StringCache[2357];
        }
        public static string StatusSeparator()
        {
            return StringCache[2358];
        }
        public static string StopSavingNotesMessage()
        {
            return StringCache[2359];
        }
        public static string StopSavingNotesTitle()
        {
            return StringCache[2360];
        }
        public static string StoreRatingDeclinedLog()
        {
            return StringCache[2361];
        }
        /// <summary>
        /// Returns slot 1305, shared with CachedString1305.
        /// </summary>
        public static string StoreRatingDoneAnswer()
        {
            return StringCache[1305];
        }
        public static string StoreRatingFeedbackLog()
        {
            return StringCache[2363];
        }
        /// <summary>
        /// Returns slot 1362, shared with CachedString1362.
        /// </summary>
        public static string StoreRatingRatedAnswer()
        {
            return StringCache[1362];
        }
        public static string SubfolderNotesCount()
        {
            return StringCache[2365];
        }
        /// <summary>
        /// Returns slot 2246, the same slot NO reads, so a single assignment to StringCache[2246]
        /// serves both methods.
        /// </summary>
        public static string SyncCopy()
        {
            return StringCache[2246];
        }
        public static string SyncExplanation1()
        {
            return StringCache[2367];
        }
        public static string SyncExplanation2()
        {
            return StringCache[2368];
        }
        public static string SyncExplanation3()
        {
            return StringCache[2369];
        }
        public static string SyncIsOff()
        {
            return StringCache[2370];
        }
        public static string SyncNote()
        {
            return StringCache[2371];
        }
        public static string TackChord()
        {
            return StringCache[2372];
        }
        /// <summary>
        /// Returns slot 2243, the same slot NL reads.
        /// </summary>
        public static string TackNoteFolder()
        {
            return StringCache[2243];
        }
        public static string ThemeGroupOpen()
        {
            return StringCache[2374];
        }
        public static string ThemeVariant()
        {
            return StringCache[2375];
        }
        public static string ThisEvening()
        {
            return StringCache[2376];
        }
        public static string TomorrowMorning()
        {
            return StringCache[2377];
        }
        public static string TurnOffSyncingButton()
        {
            return StringCache[2378];
        }
        public static string TurnSyncOn()
        {
            return StringCache[2379];
        }
        public static string UnhandledExceptionPrefix()
        {
            return StringCache[2380];
        }
        public static string UnlockForever()
        {
            return StringCache[2381];
        }
        public static string UnlockMinutes15()
        {
            return StringCache[2382];
        }
        public static string UnlockMinutes30()
        {
            return StringCache[2383];
        }
        public static string UnlockMinutes5()
        {
            return StringCache[2384];
        }
        public static string UnlockMinutes60()
        {
            return StringCache[2385];
        }
        public static string UntitledNote()
        {
            return StringCache[2386];
        }
        public static string UpdateCheckLogPrefix()
        {
            return StringCache[2387];
        }
        public static string VersionX()
        {
            return StringCache[2388];
        }
        public static string Weekdays()
        {
            return StringCache[2389];
        }
        /// <summary>
        /// Returns slot 2218, shared with Li, while Weekdays reads 2389.
        /// </summary>
        public static string WeekdaysKey()
        {
            return StringCache[2218];
        }
        public static string Weekly()
        {
            return StringCache[2391];
        }
        /// <summary>
        /// Returns slot 2217, shared with Lh, while Weekly reads 2391.
        /// </summary>
        public static string WeeklyKey()
        {
            return StringCache[2217];
        }
        public static string di()
        {
            return StringCache[2393];
        }
        public static string dk()
        {
            return StringCache[2394];
        }
        public static string du()
        {
            return StringCache[2395];
        }
        public static string eE()
        {
            return StringCache[2396];
        }
        public static string fA()
        {
            return StringCache[2397];
        }
        public static string fB()
        {
            return StringCache[2398];
        }
        public static string fC()
        {
            return StringCache[2399];
        }
        public static string fD()
        {
            return StringCache[2400];
        }
        public static string fE()
        {
            return StringCache[2401];
        }
        public static string fF()
        {
            return StringCache[2402];
        }
        public static string fG()
        {
            return StringCache[2403];
        }
        public static string fH()
        {
            return StringCache[2404];
        }
        public static string fK()
        {
            return StringCache[2405];
        }
        public static string fa()
        {
            return StringCache[2406];
        }
        public static string fb()
        {
            return StringCache[2407];
        }
        public static string fc()
        {
            return StringCache[2408];
        }
        public static string fd()
        {
            return StringCache[2409];
        }
        public static string fe()
        {
            return StringCache[2410];
        }
        public static string ff()
        {
            return StringCache[2411];
        }
        public static string fg()
        {
            return StringCache[2412];
        }
        public static string fh()
        {
            return StringCache[2413];
        }
        public static string gA()
        {
            return StringCache[2414];
        }
        public static string gB()
        {
            return StringCache[2415];
        }
        public static string gC()
        {
            return StringCache[2416];
        }
        public static string gD()
        {
            return StringCache[2417];
        }
        public static string gE()
        {
            return StringCache[2418];
        }
        public static string ga()
        {
            return StringCache[2419];
        }
        public static string gb()
        {
            return StringCache[2420];
        }
        public static string gc()
        {
            return StringCache[2421];
        }
        public static string gd()
        {
            return StringCache[2422];
        }
        public static string ge()
        {
            return StringCache[2423];
        }
        public static string jM()
        {
            return StringCache[2424];
        }
        public static string kR()
        {
            return StringCache[2425];
        }
        public static string kS()
        {
            return StringCache[2426];
        }
        public static string kT()
        {
            return StringCache[2427];
        }
        public static string kU()
        {
            return StringCache[2428];
        }
        public static string kV()
        {
            return StringCache[2429];
        }
        public static string kW()
        {
            return StringCache[2430];
        }
        public static string kX()
        {
            return StringCache[2431];
        }
        public static string kY()
        {
            return StringCache[2432];
        }
        public static string kZ()
        {
            return StringCache[2433];
        }
        public static string kq()
        {
            return StringCache[2434];
        }
        public static string kr()
        {
            return StringCache[2435];
        }
        public static string ks()
        {
            return StringCache[2436];
        }
        public static string kt()
        {
            return StringCache[2437];
        }
        public static string ku()
        {
            return StringCache[2438];
        }
        public static string kv()
        {
            return StringCache[2439];
        }
        public static string kw()
        {
            return StringCache[2440];
        }
        public static string kx()
        {
            return StringCache[2441];
        }
        public static string ky()
        {
            return StringCache[2442];
        }
        public static string kz()
        {
            return StringCache[2443];
        }
        public static string lA()
        {
            return StringCache[2444];
        }
        public static string lB()
        {
            return StringCache[2445];
        }
        public static string lC()
        {
            return StringCache[2446];
        }
        public static string lD()
        {
            return StringCache[2447];
        }
        public static string lE()
        {
            return StringCache[2448];
        }
        public static string lF()
        {
            return StringCache[2449];
        }
        public static string lG()
        {
            return StringCache[2450];
        }
        public static string lH()
        {
            return StringCache[2451];
        }
        public static string lI()
        {
            return StringCache[2452];
        }
        public static string lJ()
        {
            return StringCache[2453];
        }
        public static string lK()
        {
            return StringCache[2454];
        }
        public static string lL()
        {
            return StringCache[2455];
        }
        public static string lM()
        {
            return StringCache[2456];
        }
        public static string lN()
        {
            return StringCache[2457];
        }
        public static string lO()
        {
            return StringCache[2458];
        }
        public static string lP()
        {
            return StringCache[2459];
        }
        public static string lQ()
        {
            return StringCache[2460];
        }
        public static string lR()
        {
            return StringCache[2461];
        }
        public static string lS()
        {
            return StringCache[2462];
        }
        public static string lT()
        {
            return StringCache[2463];
        }
        public static string lU()
        {
            return StringCache[2464];
        }
        public static string lV()
        {
            return StringCache[2465];
        }
        public static string lW()
        {
            return StringCache[2466];
        }
        public static string lX()
        {
            return StringCache[2467];
        }
        public static string la()
        {
            return StringCache[2468];
        }
        public static string lb()
        {
            return StringCache[2469];
        }
        public static string lc()
        {
            return StringCache[2470];
        }
        public static string ld()
        {
            return StringCache[2471];
        }
        public static string le()
        {
            return StringCache[2472];
        }
        public static string lf()
        {
            return StringCache[2473];
        }
        public static string lg()
        {
            return StringCache[2474];
        }
        public static string lh()
        {
            return StringCache[2475];
        }
        public static string li()
        {
            return StringCache[2476];
        }
        public static string lj()
        {
            return StringCache[2477];
        }
        public static string lk()
        {
            return StringCache[2478];
        }
        public static string ll()
        {
            return StringCache[2479];
        }
        public static string lm()
        {
            return StringCache[2480];
        }
        public static string ln()
        {
            return StringCache[2481];
        }
        public static string lo()
        {
            return StringCache[2482];
        }
        public static string lp()
        {
            return StringCache[2483];
        }
        public static string lq()
        {
            return StringCache[2484];
        }
        public static string lr()
        {
            return StringCache[2485];
        }
        public static string ls()
        {
            return StringCache[2486];
        }
        public static string lt()
        {
            return StringCache[2487];
        }
        public static string lu()
        {
            return StringCache[2488];
        }
        public static string lv()
        {
            return StringCache[2489];
        }
        public static string lw()
        {
            return StringCache[2490];
        }
        public static string mB()
        {
            return StringCache[2491];
        }
        /// <summary>
        /// Slot 2492, which ImageTextOnKey also returns.
        /// </summary>
        public static string mC()
        {
            return StringCache[2492];
        }
        public static string mJ()
        {
            return StringCache[2493];
        }
        public static string mb()
        {
            return StringCache[2494];
        }
        /// <summary>
        /// Slot 2495, which ImageTextOffKey also returns.
        /// </summary>
        public static string mc()
        {
            return StringCache[2495];
        }
        public static string nA()
        {
            return StringCache[2496];
        }
        public static string nB()
        {
            return StringCache[2497];
        }
        public static string nG()
        {
            return StringCache[2498];
        }
        public static string nH()
        {
            return StringCache[2499];
        }
        public static string na()
        {
            return StringCache[2500];
        }
        public static string nc()
        {
            return StringCache[2501];
        }
        public static string nd()
        {
            return StringCache[2502];
        }
        public static string ne()
        {
            return StringCache[2503];
        }
        public static string nf()
        {
            return StringCache[2504];
        }
        public static string ng()
        {
            return StringCache[2505];
        }
        public static string nh()
        {
            return StringCache[2506];
        }
        public static string qJ()
        {
            return StringCache[2507];
        }
        public static string qM()
        {
            return StringCache[2508];
        }
        public static string qN()
        {
            return StringCache[2509];
        }
        public static string qO()
        {
            return StringCache[2510];
        }
        public static string qT()
        {
            return StringCache[2511];
        }
        public static string qU()
        {
            return StringCache[2512];
        }
        public static string qV()
        {
            return StringCache[2513];
        }
        public static string qW()
        {
            return StringCache[2514];
        }
        public static string qX()
        {
            return StringCache[2515];
        }
        public static string ql()
        {
            return StringCache[2516];
        }
        public static string qm()
        {
            return StringCache[2517];
        }
        public static string qn()
        {
            return StringCache[2518];
        }
        public static string qo()
        {
            return StringCache[2519];
        }
        public static string qt()
        {
            return StringCache[2520];
        }
        public static string qu()
        {
            return StringCache[2521];
        }
        public static string qv()
        {
            return StringCache[2522];
        }
        public static string qw()
        {
            return StringCache[2523];
        }
        public static string rM()
        {
            return StringCache[2524];
        }
        public static string rN()
        {
            return StringCache[2525];
        }
        public static string rO()
        {
            return StringCache[2526];
        }
        public static string rP()
        {
            return StringCache[2527];
        }
        public static string rQ()
        {
            return StringCache[2528];
        }
        public static string rR()
        {
            return StringCache[2529];
        }
        public static string rS()
        {
            return StringCache[2530];
        }
        public static string rT()
        {
            return StringCache[2531];
        }
        public static string rU()
        {
            return StringCache[2532];
        }
        public static string rV()
        {
            return StringCache[2533];
        }
        public static string rW()
        {
            return StringCache[2534];
        }
        public static string rX()
        {
            return StringCache[2535];
        }
        public static string rl()
        {
            return StringCache[2536];
        }
        public static string rm()
        {
            return StringCache[2537];
        }
        public static string rn()
        {
            return StringCache[2538];
        }
        public static string ro()
        {
            return StringCache[2539];
        }
        public static string rp()
        {
            return StringCache[2540];
        }
        public static string rq()
        {
            return StringCache[2541];
        }
        public static string rr()
        {
            return StringCache[2542];
        }
        public static string rs()
        {
            return StringCache[2543];
        }
        public static string rt()
        {
            return StringCache[2544];
        }
        public static string ru()
        {
            return StringCache[2545];
        }
        public static string rv()
        {
            return StringCache[2546];
        }
        public static string rw()
        {
            return StringCache[2547];
        }
        public static string sB()
        {
            return StringCache[2548];
        }
        public static string sC()
        {
            return StringCache[2549];
        }
        public static string sH()
        {
            return StringCache[2550];
        }
        public static string sI()
        {
            return StringCache[2551];
        }
        public static string sb()
        {
            return StringCache[2552];
        }
        public static string sc()
        {
            return StringCache[2553];
        }
        public static string sh()
        {
            return StringCache[2554];
        }
        /// <summary>
        /// Slot 2555, the last slot read by a method. The remaining slots, 2556 to 2565, are read
        /// through properties.
        /// </summary>
        public static string si()
        {
            return StringCache[2555];
        }
        /// <summary>
        /// A get-only property over slot 2556. It behaves like the methods above but is read
        /// without parentheses. Because it has no setter, the only way to change its value is to
        /// write StringCache[2556] directly.
        /// </summary>
        public static string ABOUT_APP_VERSION
        {
            get { return StringCache[2556]; }
        }
        public static string DEFAULT_LABEL_ITEM
        {
            get { return StringCache[2557]; }
        }
        public static string DEFAULT_PROJECT_ITEM
        {
            get { return StringCache[2558]; }
        }
        /// <summary>
        /// Slot 2559. This property returns the slot as stored, so it is null until assigned, like
        /// the others.
        /// </summary>
        public static string DateTimeFormat
        {
            get { return StringCache[2559]; }
        }
        public static string EMPTY_TRASH_CONFIRM
        {
            get { return StringCache[2560]; }
        }
        public static string EMPTY_TRASH_COUNT
        {
            get { return StringCache[2561]; }
        }
        public static string EMPTY_TRASH_TITLE
        {
            get { return StringCache[2562]; }
        }
        public static string NEW_PROJECT_CREATE
        {
            get { return StringCache[2563]; }
        }
        public static string NEW_PROJECT_INVALID
        {
            get { return StringCache[2564]; }
        }
        /// <summary>
        /// Slot 2565 is the highest valid index in the 2566-slot cache, so no accessor in this
        /// class reads past the end of the array.
        /// </summary>
        public static string NEW_PROJECT_TITLE
        {
            get { return StringCache[2565]; }
        }
    }
}
