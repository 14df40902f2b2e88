/*
 * Reads a TrueType font file into memory and gets its font family name. It walks the big-endian
 * table directory to find the "name" table, then scans that table's records for name ID 1 and
 * decodes the first usable string. Two helpers read 16-bit and 32-bit big-endian integers at byte
 * offsets. Each failure path logs an error and returns an empty string, so callers must treat ""
 * as failure. These paths are a missing file, too little data, a wrong version tag, an implausible
 * table count, no name table, no decodable family name, and any exception.
 */
using System;
using System.IO;
using System.Text;

namespace PhotoApp.Tool
{
    internal class FontHelper
    {

        private static ushort ReadUInt16BE(byte[] data, int offset)
        {
            // Combines two bytes high byte first. For example, bytes 0x01 0x02 give 0x0102 = 258.
            // There is no range check, so the caller must keep offset + 1 inside the array.
            return (ushort)(data[offset] << 8 | data[offset + 1]);
        }

        /// <summary>
        /// 读取 UInt32（大端序）
        /// </summary>
        private static uint ReadUInt32BE(byte[] data, int offset)
        {
            // Same big-endian order over four bytes. For example, 00 00 01 00 gives 256.
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }


        internal static string GetFontNameFromTTF(string ttfFile)
        {

            try
            {
                if (!File.Exists(ttfFile))
                {
                    System.Loger.error("字体文件不存在: " + ttfFile);
                    return ("");

                }

                byte[] fontData = File.ReadAllBytes(ttfFile);

                // 确保是有效的 TTF 文件
                if (fontData.Length < 12)
                {
                    System.Loger.error("字体文件格式错误: " + ttfFile);
                    return ("");
                }

                // The first four bytes must be the 0x00010000 version tag. A file starting with
                // any other tag is rejected here.
                if (fontData[0] != 0x00 || fontData[1] != 0x01 || fontData[2] != 0x00 || fontData[3] != 0x00)
                {
                    System.Loger.error("不是有效的 TTF 文件: " + ttfFile);
                    return ("");
                }

                // 读取表目录数量
                int tableCount = ReadUInt16BE(fontData, 4);

                // 验证表数量是否合理（通常不会超过100）
                if (tableCount <= 0 || tableCount > 100)
                {
                    System.Loger.error($"字体文件表数量异常: {ttfFile}, 表数量: {tableCount}");
                    return ("");
                }

                int nameTableOffset = -1;

                // 查找 "name" 表
                for (int i = 0; i < tableCount; i++)
                {
                    // The table directory starts after the 12-byte offset table, and each record
                    // is 16 bytes (tag, checksum, offset, length). So entry 2 starts at byte 12 +
                    // 2 × 16 = 44.
                    int entryOffset = 12 + i * 16;

                    // 确保不会超出数组范围
                    if (entryOffset + 16 > fontData.Length)
                        break;

                    string tableTag = Encoding.ASCII.GetString(fontData, entryOffset, 4);
                    if (tableTag == "name")
                    {
                        // The offset is the record's third field, 8 bytes in, and is measured from
                        // the start of the file.
                        nameTableOffset = (int)ReadUInt32BE(fontData, entryOffset + 8);
                        break;
                    }
                }

                if (nameTableOffset == -1)
                {
                    System.Loger.error("未找到 name 表: " + ttfFile);
                    return ("");
                }

                // 解析 name 表头
                int nameRecordCount = ReadUInt16BE(fontData, nameTableOffset + 2);
                // The name table header holds a format word, then the record count at +2 and the
                // string storage offset at +4, both relative to the table start. The 12-byte
                // records begin at +6.
                int stringOffset = ReadUInt16BE(fontData, nameTableOffset + 4);

                for (int i = 0; i < nameRecordCount; i++)
                {
                    int recordOffset = nameTableOffset + 6 + i * 12;

                    // 确保不会超出数组范围
                    if (recordOffset + 12 > fontData.Length)
                        break;

                    // Record layout is platform at +0, encoding at +2, language at +4, name ID at
                    // +6, string length at +8 and string offset at +10. Encoding and language are
                    // not read, so any language may match.
                    int platformID = ReadUInt16BE(fontData, recordOffset + 0);
                    ushort nameID = ReadUInt16BE(fontData, recordOffset + 6);
                    int length = ReadUInt16BE(fontData, recordOffset + 8);
                    int offset = ReadUInt16BE(fontData, recordOffset + 10);

                    // 查找字体名称 (nameID == 1 是 Font Family Name)
                    if (nameID == 1)
                    {
                        // A string's position is the table start plus the storage offset plus the
                        // record's own offset. For example, 1000 + 300 + 20 = 1320.
                        int actualOffset = nameTableOffset + stringOffset + offset;

                        // 确保计算后的偏移量有效
                        if (actualOffset + length > fontData.Length)
                            continue;

                        string feturl;
                        // Platforms 3 and 0 are decoded as UTF-16BE, platform 1 as ASCII, and any
                        // other platform is skipped. The first family-name record that decodes to
                        // non-empty text is returned, so record order decides which language wins.
                        if (platformID == 3)
                        {
                            // Unicode (Windows) - UTF-16BE
                            feturl = Encoding.BigEndianUnicode.GetString(fontData, actualOffset, length);

                        }
                        else if (platformID == 1)
                        {

                            // Macintosh - ASCII
                            feturl = Encoding.ASCII.GetString(fontData, actualOffset, length);


                        }
                        else if (platformID == 0)
                        {


                            // Unicode - UTF-16BE
                            feturl = Encoding.BigEndianUnicode.GetString(fontData, actualOffset, length);

                        }
                        else
                        {

                            continue;

                        }
                        if (!string.IsNullOrEmpty(feturl))
                        {
                            System.Loger.info("从文件 " + ttfFile + " 中获取到字体：" + feturl);
                            return (feturl);
                        }
                    }
                }

                System.Loger.error("未找到有效的字体名称: " + ttfFile);
                return ("");
            }
            catch (Exception ex)
            {
                System.Loger.error("获取字体名称时发生错误: " + ex.Message);
                return ("");
            }


        }

    }
}
