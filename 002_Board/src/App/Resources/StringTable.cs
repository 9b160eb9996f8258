using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Resources
{
    /// <summary>
    /// Serves a fixed set of texts, all stored back to back in EncodedBytes. Each CachedStringN
    /// accessor reads the slot with the same index in StringCache and decodes on first use. The
    /// ranges are contiguous: each entry's offset equals the previous entry's offset plus its
    /// length. For example, entry 0 is (0, 84), so entry 1 starts at 84, and 84 + 29 = 113 is where
    /// entry 2 starts. Changing one length means shifting every later offset by the same amount.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class StringTable
    {
        #region Decoding
        /// <summary>
        /// Must be assigned before any accessor runs. A null array makes GetString throw
        /// ArgumentNullException. The array must hold at least 11301 bytes, which is the end of the
        /// last entry (11297 + 4). Otherwise the last accessors throw ArgumentOutOfRangeException.
        /// </summary>
        internal static byte[] EncodedBytes;
        /// <summary>
        /// Must be assigned before any accessor runs, with at least 374 slots (indices 0 to 373). A
        /// null slot means "not decoded yet". Any non-null value placed here is returned as is,
        /// without reading EncodedBytes.
        /// </summary>
        internal static string[] StringCache;
        /// <summary>
        /// Decodes one entry and stores the result in its cache slot. The offset and length count
        /// bytes, not characters. A 3-byte range can yield a single character if it holds one
        /// multi-byte UTF-8 sequence.
        /// </summary>
        private static string Decode(Int32 index, Int32 offset, Int32 length)
        {
            // Encoding.UTF8 replaces malformed bytes with U+FFFD instead of throwing. A range that
            // starts or ends inside a multi-byte sequence therefore yields replacement characters,
            // not an error.
            string value = Encoding.UTF8.GetString(EncodedBytes, offset, length);
            // The slot is written only after decoding succeeds, so a throwing call leaves it null
            // and the next call tries again. Two threads arriving together may both decode and
            // both write. Each writes an equal string, so callers see the same text either way.
            StringCache[index] = value;
            // The caller gets the same instance that was cached, so later calls return that
            // instance by reference.
            return value;
        }

        #endregion
        /// <summary>
        /// Every accessor below follows this shape. The ?? operator returns the cached string when
        /// the slot is non-null, and calls Decode only when it is null. The index passed to Decode
        /// must match the slot read here; otherwise one text would be cached under another entry's
        /// slot.
        /// </summary>
        public static string CachedString0()
        {
            // The first entry starts at offset 0 and covers bytes 0 to 83.
            return StringCache[0] ?? Decode(0, 0, 84);
        }
        public static string CachedString1()
        {
            // 84 = 0 + 84, the end of entry 0.
            return StringCache[1] ?? Decode(1, 84, 29);
        }
        public static string CachedString2()
        {
            return StringCache[2] ?? Decode(2, 113, 15);
        }
        public static string CachedString3()
        {
            // Length 1 covers a single byte, which decodes to one character only if that byte is
            // ASCII.
            return StringCache[3] ?? Decode(3, 128, 1);
        }
        public static string CachedString4()
        {
            // 129 = 128 + 1, the end of entry 3.
            return StringCache[4] ?? Decode(4, 129, 2);
        }
        public static string CachedString5()
        {
            return StringCache[5] ?? Decode(5, 131, 77);
        }
        public static string CachedString6()
        {
            return StringCache[6] ?? Decode(6, 208, 89);
        }
        public static string CachedString7()
        {
            return StringCache[7] ?? Decode(7, 297, 128);
        }
        public static string CachedString8()
        {
            return StringCache[8] ?? Decode(8, 425, 131);
        }
        public static string CachedString9()
        {
            return StringCache[9] ?? Decode(9, 556, 101);
        }
        public static string CachedString10()
        {
            return StringCache[10] ?? Decode(10, 657, 33);
        }
        public static string CachedString11()
        {
            return StringCache[11] ?? Decode(11, 690, 116);
        }
        public static string CachedString12()
        {
            return StringCache[12] ?? Decode(12, 806, 98);
        }
        public static string CachedString13()
        {
            return StringCache[13] ?? Decode(13, 904, 136);
        }
        public static string CachedString14()
        {
            return StringCache[14] ?? Decode(14, 1040, 64);
        }
        public static string CachedString15()
        {
            return StringCache[15] ?? Decode(15, 1104, 46);
        }
        public static string CachedString16()
        {
            return StringCache[16] ?? Decode(16, 1150, 66);
        }
        public static string CachedString17()
        {
            return StringCache[17] ?? Decode(17, 1216, 48);
        }
        public static string CachedString18()
        {
            return StringCache[18] ?? Decode(18, 1264, 120);
        }
        public static string CachedString19()
        {
            return StringCache[19] ?? Decode(19, 1384, 156);
        }
        public static string CachedString20()
        {
            return StringCache[20] ?? Decode(20, 1540, 125);
        }
        public static string CachedString21()
        {
            return StringCache[21] ?? Decode(21, 1665, 138);
        }
        public static string CachedString22()
        {
            return StringCache[22] ?? Decode(22, 1803, 141);
        }
        public static string CachedString23()
        {
            return StringCache[23] ?? Decode(23, 1944, 78);
        }
        public static string CachedString24()
        {
            return StringCache[24] ?? Decode(24, 2022, 107);
        }
        public static string CachedString25()
        {
            return StringCache[25] ?? Decode(25, 2129, 72);
        }
        public static string CachedString26()
        {
            return StringCache[26] ?? Decode(26, 2201, 54);
        }
        public static string CachedString27()
        {
            return StringCache[27] ?? Decode(27, 2255, 60);
        }
        public static string CachedString28()
        {
            return StringCache[28] ?? Decode(28, 2315, 66);
        }
        public static string CachedString29()
        {
            return StringCache[29] ?? Decode(29, 2381, 48);
        }
        public static string CachedString30()
        {
            return StringCache[30] ?? Decode(30, 2429, 138);
        }
        public static string CachedString31()
        {
            return StringCache[31] ?? Decode(31, 2567, 79);
        }
        public static string CachedString32()
        {
            return StringCache[32] ?? Decode(32, 2646, 67);
        }
        public static string CachedString33()
        {
            return StringCache[33] ?? Decode(33, 2713, 14);
        }
        public static string CachedString34()
        {
            return StringCache[34] ?? Decode(34, 2727, 112);
        }
        public static string CachedString35()
        {
            return StringCache[35] ?? Decode(35, 2839, 79);
        }
        public static string CachedString36()
        {
            return StringCache[36] ?? Decode(36, 2918, 15);
        }
        public static string CachedString37()
        {
            return StringCache[37] ?? Decode(37, 2933, 68);
        }
        public static string CachedString38()
        {
            return StringCache[38] ?? Decode(38, 3001, 70);
        }
        public static string CachedString39()
        {
            return StringCache[39] ?? Decode(39, 3071, 69);
        }
        public static string CachedString40()
        {
            return StringCache[40] ?? Decode(40, 3140, 110);
        }
        public static string CachedString41()
        {
            return StringCache[41] ?? Decode(41, 3250, 82);
        }
        public static string CachedString42()
        {
            return StringCache[42] ?? Decode(42, 3332, 51);
        }
        public static string CachedString43()
        {
            return StringCache[43] ?? Decode(43, 3383, 87);
        }
        public static string CachedString44()
        {
            return StringCache[44] ?? Decode(44, 3470, 49);
        }
        public static string CachedString45()
        {
            return StringCache[45] ?? Decode(45, 3519, 92);
        }
        public static string CachedString46()
        {
            return StringCache[46] ?? Decode(46, 3611, 45);
        }
        public static string CachedString47()
        {
            return StringCache[47] ?? Decode(47, 3656, 69);
        }
        public static string CachedString48()
        {
            return StringCache[48] ?? Decode(48, 3725, 70);
        }
        public static string CachedString49()
        {
            return StringCache[49] ?? Decode(49, 3795, 126);
        }
        public static string CachedString50()
        {
            return StringCache[50] ?? Decode(50, 3921, 76);
        }
        public static string CachedString51()
        {
            return StringCache[51] ?? Decode(51, 3997, 50);
        }
        public static string CachedString52()
        {
            return StringCache[52] ?? Decode(52, 4047, 129);
        }
        public static string CachedString53()
        {
            return StringCache[53] ?? Decode(53, 4176, 53);
        }
        public static string CachedString54()
        {
            return StringCache[54] ?? Decode(54, 4229, 48);
        }
        public static string CachedString55()
        {
            return StringCache[55] ?? Decode(55, 4277, 52);
        }
        public static string CachedString56()
        {
            return StringCache[56] ?? Decode(56, 4329, 52);
        }
        public static string CachedString57()
        {
            return StringCache[57] ?? Decode(57, 4381, 41);
        }
        public static string CachedString58()
        {
            return StringCache[58] ?? Decode(58, 4422, 94);
        }
        public static string CachedString59()
        {
            return StringCache[59] ?? Decode(59, 4516, 85);
        }
        public static string CachedString60()
        {
            return StringCache[60] ?? Decode(60, 4601, 55);
        }
        public static string CachedString61()
        {
            return StringCache[61] ?? Decode(61, 4656, 50);
        }
        public static string CachedString62()
        {
            return StringCache[62] ?? Decode(62, 4706, 61);
        }
        public static string CachedString63()
        {
            return StringCache[63] ?? Decode(63, 4767, 92);
        }
        public static string CachedString64()
        {
            return StringCache[64] ?? Decode(64, 4859, 56);
        }
        public static string CachedString65()
        {
            return StringCache[65] ?? Decode(65, 4915, 50);
        }
        public static string CachedString66()
        {
            return StringCache[66] ?? Decode(66, 4965, 87);
        }
        public static string CachedString67()
        {
            return StringCache[67] ?? Decode(67, 5052, 55);
        }
        public static string CachedString68()
        {
            return StringCache[68] ?? Decode(68, 5107, 80);
        }
        public static string CachedString69()
        {
            return StringCache[69] ?? Decode(69, 5187, 28);
        }
        public static string CachedString70()
        {
            return StringCache[70] ?? Decode(70, 5215, 49);
        }
        public static string CachedString71()
        {
            return StringCache[71] ?? Decode(71, 5264, 50);
        }
        public static string CachedString72()
        {
            return StringCache[72] ?? Decode(72, 5314, 105);
        }
        public static string CachedString73()
        {
            return StringCache[73] ?? Decode(73, 5419, 25);
        }
        public static string CachedString74()
        {
            return StringCache[74] ?? Decode(74, 5444, 21);
        }
        public static string CachedString75()
        {
            return StringCache[75] ?? Decode(75, 5465, 29);
        }
        public static string CachedString76()
        {
            return StringCache[76] ?? Decode(76, 5494, 34);
        }
        public static string CachedString77()
        {
            return StringCache[77] ?? Decode(77, 5528, 7);
        }
        public static string CachedString78()
        {
            return StringCache[78] ?? Decode(78, 5535, 12);
        }
        public static string CachedString79()
        {
            return StringCache[79] ?? Decode(79, 5547, 18);
        }
        public static string CachedString80()
        {
            return StringCache[80] ?? Decode(80, 5565, 21);
        }
        public static string CachedString81()
        {
            return StringCache[81] ?? Decode(81, 5586, 15);
        }
        public static string CachedString82()
        {
            return StringCache[82] ?? Decode(82, 5601, 24);
        }
        public static string CachedString83()
        {
            return StringCache[83] ?? Decode(83, 5625, 9);
        }
        public static string CachedString84()
        {
            return StringCache[84] ?? Decode(84, 5634, 23);
        }
        public static string CachedString85()
        {
            return StringCache[85] ?? Decode(85, 5657, 104);
        }
        public static string CachedString86()
        {
            // Entries 86 to 91 are single bytes at consecutive offsets 5761 to 5766.
            return StringCache[86] ?? Decode(86, 5761, 1);
        }
        public static string CachedString87()
        {
            return StringCache[87] ?? Decode(87, 5762, 1);
        }
        public static string CachedString88()
        {
            return StringCache[88] ?? Decode(88, 5763, 1);
        }
        public static string CachedString89()
        {
            return StringCache[89] ?? Decode(89, 5764, 1);
        }
        public static string CachedString90()
        {
            return StringCache[90] ?? Decode(90, 5765, 1);
        }
        public static string CachedString91()
        {
            return StringCache[91] ?? Decode(91, 5766, 1);
        }
        public static string CachedString92()
        {
            return StringCache[92] ?? Decode(92, 5767, 34);
        }
        public static string CachedString93()
        {
            return StringCache[93] ?? Decode(93, 5801, 20);
        }
        public static string CachedString94()
        {
            return StringCache[94] ?? Decode(94, 5821, 7);
        }
        public static string CachedString95()
        {
            return StringCache[95] ?? Decode(95, 5828, 14);
        }
        public static string CachedString96()
        {
            return StringCache[96] ?? Decode(96, 5842, 19);
        }
        public static string CachedString97()
        {
            return StringCache[97] ?? Decode(97, 5861, 21);
        }
        public static string CachedString98()
        {
            return StringCache[98] ?? Decode(98, 5882, 71);
        }
        public static string CachedString99()
        {
            return StringCache[99] ?? Decode(99, 5953, 8);
        }
        public static string CachedString100()
        {
            return StringCache[100] ?? Decode(100, 5961, 10);
        }
        public static string CachedString101()
        {
            return StringCache[101] ?? Decode(101, 5971, 6);
        }
        public static string CachedString102()
        {
            return StringCache[102] ?? Decode(102, 5977, 11);
        }
        public static string CachedString103()
        {
            return StringCache[103] ?? Decode(103, 5988, 7);
        }
        public static string CachedString104()
        {
            return StringCache[104] ?? Decode(104, 5995, 11);
        }
        public static string CachedString105()
        {
            return StringCache[105] ?? Decode(105, 6006, 27);
        }
        public static string CachedString106()
        {
            return StringCache[106] ?? Decode(106, 6033, 118);
        }
        public static string CachedString107()
        {
            return StringCache[107] ?? Decode(107, 6151, 27);
        }
        public static string CachedString108()
        {
            return StringCache[108] ?? Decode(108, 6178, 121);
        }
        public static string CachedString109()
        {
            return StringCache[109] ?? Decode(109, 6299, 121);
        }
        public static string CachedString110()
        {
            return StringCache[110] ?? Decode(110, 6420, 117);
        }
        public static string CachedString111()
        {
            return StringCache[111] ?? Decode(111, 6537, 2);
        }
        public static string CachedString112()
        {
            return StringCache[112] ?? Decode(112, 6539, 54);
        }
        public static string CachedString113()
        {
            return StringCache[113] ?? Decode(113, 6593, 42);
        }
        public static string CachedString114()
        {
            return StringCache[114] ?? Decode(114, 6635, 46);
        }
        public static string CachedString115()
        {
            return StringCache[115] ?? Decode(115, 6681, 16);
        }
        public static string CachedString116()
        {
            return StringCache[116] ?? Decode(116, 6697, 25);
        }
        public static string CachedString117()
        {
            // Length 0 decodes to the empty string. Because "" is not null, it is cached and later
            // calls skip Decode.
            return StringCache[117] ?? Decode(117, 6722, 0);
        }
        public static string CachedString118()
        {
            // Offset 6722 repeats the previous one because entry 117 spans zero bytes.
            return StringCache[118] ?? Decode(118, 6722, 12);
        }
        public static string CachedString119()
        {
            return StringCache[119] ?? Decode(119, 6734, 12);
        }
        public static string CachedString120()
        {
            return StringCache[120] ?? Decode(120, 6746, 18);
        }
        public static string CachedString121()
        {
            return StringCache[121] ?? Decode(121, 6764, 1);
        }
        public static string CachedString122()
        {
            return StringCache[122] ?? Decode(122, 6765, 6);
        }
        public static string CachedString123()
        {
            return StringCache[123] ?? Decode(123, 6771, 37);
        }
        public static string CachedString124()
        {
            return StringCache[124] ?? Decode(124, 6808, 1);
        }
        public static string CachedString125()
        {
            return StringCache[125] ?? Decode(125, 6809, 8);
        }
        public static string CachedString126()
        {
            return StringCache[126] ?? Decode(126, 6817, 8);
        }
        public static string CachedString127()
        {
            return StringCache[127] ?? Decode(127, 6825, 3);
        }
        public static string CachedString128()
        {
            return StringCache[128] ?? Decode(128, 6828, 3);
        }
        public static string CachedString129()
        {
            return StringCache[129] ?? Decode(129, 6831, 5);
        }
        public static string CachedString130()
        {
            return StringCache[130] ?? Decode(130, 6836, 4);
        }
        public static string CachedString131()
        {
            return StringCache[131] ?? Decode(131, 6840, 4);
        }
        public static string CachedString132()
        {
            return StringCache[132] ?? Decode(132, 6844, 10);
        }
        public static string CachedString133()
        {
            return StringCache[133] ?? Decode(133, 6854, 90);
        }
        public static string CachedString134()
        {
            return StringCache[134] ?? Decode(134, 6944, 5);
        }
        public static string CachedString135()
        {
            return StringCache[135] ?? Decode(135, 6949, 87);
        }
        public static string CachedString136()
        {
            return StringCache[136] ?? Decode(136, 7036, 8);
        }
        public static string CachedString137()
        {
            return StringCache[137] ?? Decode(137, 7044, 10);
        }
        public static string CachedString138()
        {
            return StringCache[138] ?? Decode(138, 7054, 16);
        }
        public static string CachedString139()
        {
            return StringCache[139] ?? Decode(139, 7070, 7);
        }
        public static string CachedString140()
        {
            return StringCache[140] ?? Decode(140, 7077, 2);
        }
        public static string CachedString141()
        {
            return StringCache[141] ?? Decode(141, 7079, 2);
        }
        public static string CachedString142()
        {
            return StringCache[142] ?? Decode(142, 7081, 13);
        }
        public static string CachedString143()
        {
            return StringCache[143] ?? Decode(143, 7094, 10);
        }
        public static string CachedString144()
        {
            return StringCache[144] ?? Decode(144, 7104, 154);
        }
        public static string CachedString145()
        {
            return StringCache[145] ?? Decode(145, 7258, 162);
        }
        public static string CachedString146()
        {
            return StringCache[146] ?? Decode(146, 7420, 11);
        }
        public static string CachedString147()
        {
            return StringCache[147] ?? Decode(147, 7431, 172);
        }
        public static string CachedString148()
        {
            return StringCache[148] ?? Decode(148, 7603, 162);
        }
        public static string CachedString149()
        {
            return StringCache[149] ?? Decode(149, 7765, 9);
        }
        public static string CachedString150()
        {
            return StringCache[150] ?? Decode(150, 7774, 25);
        }
        public static string CachedString151()
        {
            return StringCache[151] ?? Decode(151, 7799, 5);
        }
        public static string CachedString152()
        {
            return StringCache[152] ?? Decode(152, 7804, 19);
        }
        public static string CachedString153()
        {
            return StringCache[153] ?? Decode(153, 7823, 206);
        }
        public static string CachedString154()
        {
            return StringCache[154] ?? Decode(154, 8029, 13);
        }
        public static string CachedString155()
        {
            return StringCache[155] ?? Decode(155, 8042, 12);
        }
        public static string CachedString156()
        {
            return StringCache[156] ?? Decode(156, 8054, 7);
        }
        public static string CachedString157()
        {
            return StringCache[157] ?? Decode(157, 8061, 15);
        }
        public static string CachedString158()
        {
            return StringCache[158] ?? Decode(158, 8076, 14);
        }
        public static string CachedString159()
        {
            return StringCache[159] ?? Decode(159, 8090, 51);
        }
        public static string CachedString160()
        {
            return StringCache[160] ?? Decode(160, 8141, 37);
        }
        public static string CachedString161()
        {
            return StringCache[161] ?? Decode(161, 8178, 31);
        }
        public static string CachedString162()
        {
            return StringCache[162] ?? Decode(162, 8209, 28);
        }
        public static string CachedString163()
        {
            return StringCache[163] ?? Decode(163, 8237, 55);
        }
        public static string CachedString164()
        {
            return StringCache[164] ?? Decode(164, 8292, 13);
        }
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
        public static string CachedString243()
        {
            return StringCache[243] ?? Decode(243, 9360, 33);
        }
        public static string CachedString244()
        {
            return StringCache[244] ?? Decode(244, 9393, 19);
        }
        public static string CachedString245()
        {
            // Entries 245 and 246 are single bytes at 9412 and 9413.
            return StringCache[245] ?? Decode(245, 9412, 1);
        }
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
        public static string CachedString251()
        {
            return StringCache[251] ?? Decode(251, 9454, 1);
        }
        public static string CachedString252()
        {
            return StringCache[252] ?? Decode(252, 9455, 23);
        }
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
        public static string CachedString273()
        {
            return StringCache[273] ?? Decode(273, 9831, 37);
        }
        public static string CachedString274()
        {
            return StringCache[274] ?? Decode(274, 9868, 12);
        }
        public static string CachedString275()
        {
            return StringCache[275] ?? Decode(275, 9880, 42);
        }
        public static string CachedString276()
        {
            return StringCache[276] ?? Decode(276, 9922, 8);
        }
        public static string CachedString277()
        {
            return StringCache[277] ?? Decode(277, 9930, 72);
        }
        public static string CachedString278()
        {
            // Offsets above 9999 are still plain int byte offsets into the same array. 10002 =
            // 9930 + 72.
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
        public static string CachedString284()
        {
            return StringCache[284] ?? Decode(284, 10058, 31);
        }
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
        public static string CachedString290()
        {
            return StringCache[290] ?? Decode(290, 10107, 28);
        }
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
        public static string CachedString328()
        {
            return StringCache[328] ?? Decode(328, 10547, 18);
        }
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
        public static string CachedString345()
        {
            return StringCache[345] ?? Decode(345, 10770, 26);
        }
        public static string CachedString346()
        {
            return StringCache[346] ?? Decode(346, 10796, 12);
        }
        public static string CachedString347()
        {
            return StringCache[347] ?? Decode(347, 10808, 71);
        }
        public static string CachedString348()
        {
            return StringCache[348] ?? Decode(348, 10879, 11);
        }
        public static string CachedString349()
        {
            return StringCache[349] ?? Decode(349, 10890, 78);
        }
        public static string CachedString350()
        {
            return StringCache[350] ?? Decode(350, 10968, 3);
        }
        public static string CachedString351()
        {
            return StringCache[351] ?? Decode(351, 10971, 114);
        }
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
        public static string CachedString370()
        {
            return StringCache[370] ?? Decode(370, 11274, 15);
        }
        public static string CachedString371()
        {
            return StringCache[371] ?? Decode(371, 11289, 4);
        }
        public static string CachedString372()
        {
            return StringCache[372] ?? Decode(372, 11293, 4);
        }
        public static string CachedString373()
        {
            // This is the last entry. 11297 + 4 = 11301 is the minimum length EncodedBytes must
            // have. Index 373 is the highest cache slot used, so StringCache needs 374 slots.
            return StringCache[373] ?? Decode(373, 11297, 4);
        }
    }
}
