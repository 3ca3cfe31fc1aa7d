/*
 * Saves and loads a dictionary of parameter categories as a binary file made of a 22-byte header
 * and a tagged payload. Save first serialises the whole dictionary into memory and compares those
 * bytes with the payload kept from the last successful save. It rewrites the file only when they
 * differ, and the header carries a CRC of the payload. Load reads the whole file, and
 * ReadBinaryReader returns null unless the header fields and the CRC match; otherwise it replays
 * the tag stream. The payload is a flat run of one-byte SaveNodeKind tags, each followed by its
 * data. The reader depends on the order WriteBinaryStream emits: a category, then for each
 * parameter a name record, a typed value record, and optional property and verify records that
 * attach to the value just read.
 */
namespace Bravevia.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// 参数操作工具的二进制参数文件。
    /// </summary>
    public class ParameterBinaryFile : AbstractParameterFile
    {
        /// <summary>
        /// 系统支持的数据类型。
        /// </summary>
        internal static readonly Type[] SupportTypes = new Type[] { typeof(bool), typeof(char), typeof(sbyte),
            typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong),
            typeof(float), typeof(double), typeof(decimal), typeof(DateTime), typeof(string), typeof(byte[]) };

        /// <summary>
        /// 保存时候的文件缓冲。
        /// </summary>
        private byte[] dataBufferCache = null;

        /// <summary>
        /// 文件长度缓冲。
        /// </summary>
        private int dataLengthCache = -1;

        /// <summary>
        /// 构建新的二进制参数文件。
        /// </summary>
        /// <param name="fileName">完整的文件名称。</param>
        public ParameterBinaryFile(string fileName)
            : base(fileName)
        {
        }

        #region IParameterFile接口

        /// <summary>
        /// 将当前设置保存到相关参数文件。
        /// </summary>
        public override void Save(ParameterCategoryDictionary parameterCategoryDictionary)
        {
            #region 虚拟化内存文件。
            // The payload is built in memory first so it can be compared with the previous save
            // and checksummed before the header is written.
            byte[] fileBuffer = null;
            int fileLength = 0;
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    WriteBinaryStream(parameterCategoryDictionary, writer);
                    writer.Flush();
                    memory.Flush();
                    // GetBuffer returns the stream's underlying array, which can be longer than
                    // the data written, so every later use pairs it with fileLength from
                    // memory.Length rather than fileBuffer.Length.
                    fileBuffer = memory.GetBuffer();
                    fileLength = (int)memory.Length;
                }
            }
            #endregion

            #region 判断是否需要保存文件。
            // The byte comparison runs only after an earlier Save on this instance has completed.
            // A length mismatch goes straight to writing; for example, a 120-byte payload against
            // a cached 118-byte one is always rewritten.
            if (this.dataBufferCache != null && this.dataLengthCache != -1 && fileLength == this.dataLengthCache)
            {
                bool fileChanged = false;
                // Every payload byte is compared, and any single difference marks the file as
                // changed.
                for (int iLoop = 0; iLoop < fileLength; iLoop++)
                {
                    if (this.dataBufferCache[iLoop] != fileBuffer[iLoop])
                    {
                        fileChanged = true;
                    }
                }
                // When all bytes match, the file already holds this payload, so neither the header
                // nor the file is touched.
                if (fileChanged == false)
                {
                    return; // 文件没有发生任何变化，不用再生成。
                }
            }
            #endregion

            #region 虚拟化文件头。
            byte[] headBuffer = null;
            int headLength = 0;
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    // With BinaryWriter's default UTF-8 encoding each of these ASCII chars takes
                    // one byte, so the header is 2 + 5 × 4 = 22 bytes. ReadBinaryReader hard-codes
                    // 22 as the payload offset, so adding or resizing a field here must change it
                    // there too.
                    writer.Write('W');
                    writer.Write('H');
                    // These are the version, level, password and reference fields;
                    // ReadBinaryReader accepts only the values 1, 0, 0, 0 written here.
                    writer.Write(1);
                    writer.Write(0);        // 等级。
                    writer.Write(0);        // 密码
                    writer.Write(0);        // 引用
                    // The CRC covers only the payload (fileLength bytes from offset 0 of the
                    // memory buffer), which is the same range the reader recomputes from offset 22
                    // to the end of the file.
                    writer.Write(Crc32CheckNum.GetCRC32(fileBuffer, 0, fileLength));
                    writer.Flush();
                    headBuffer = memory.GetBuffer();
                    headLength = (int)memory.Length;
                }
            }
            #endregion

            #region 包装流。
            // FileMode.Create replaces any existing file, so the header and payload always go into
            // a fresh file.
            using (FileStream file = new FileStream(this.FileName, FileMode.Create))
            {
                file.Write(headBuffer, 0, headLength);
                file.Write(fileBuffer, 0, fileLength);
                // Flush(true) asks the OS to write through to disk before the cache below is
                // updated.
                file.Flush(true);
            }
            #endregion

            // The cache holds the payload only, not the header, so the next Save compares like
            // with like. It is kept only once the file is written, so a failed write is retried.
            this.dataBufferCache = fileBuffer;
            this.dataLengthCache = fileLength;
        }

        /// <summary>
        /// 将参数信息写如二进制数据流。
        /// </summary>
        /// <param name="binaryWriter">二进制数据流。</param>
        private static void WriteBinaryStream(ParameterCategoryDictionary parameterCategoryDictionary, BinaryWriter binaryWriter)
        {
            #region 取得每一个参数配置节点和其下属的参数节点。
            // Each category is emitted as a Category tag and its key, followed by all of its
            // parameters. The reader adds every following value record to the most recent
            // category, so this nesting order is required.
            foreach (KeyValuePair<string, ParameterCategoryNode> categoryItem in parameterCategoryDictionary)
            {
                binaryWriter.Write((byte)SaveNodeKind.Category);
                // BinaryWriter.Write(string) writes a length prefix before the characters, and
                // ReadString on the reader side consumes that prefix.
                binaryWriter.Write(categoryItem.Key);
                ParameterNodeDictionary parameterNodeDictionary = categoryItem.Value.ParameterNodes;

                foreach (KeyValuePair<string, IParameterNode> parameterNodeItem in parameterNodeDictionary)
                {
                    #region 现定义普通参数。
                    // The Node tag and key come before the value record because the reader only
                    // remembers the name and uses it when the typed value record arrives.
                    binaryWriter.Write((byte)SaveNodeKind.Node);
                    binaryWriter.Write(parameterNodeItem.Key);
                    IParameterNode parameterNode = parameterNodeItem.Value;
                    Type realType;

                    // String nodes are typed by ValueCache rather than Value, so their stored text
                    // decides the branch; every other node uses the runtime type of Value.
                    if (parameterNode is ParameterStringNode)
                    {
                        ParameterStringNode stringNode = parameterNode as ParameterStringNode;
                        realType = stringNode.ValueCache.GetType();
                    }
                    else
                    {
                        realType = parameterNode.Value.GetType();
                    }

                    // The chain maps the runtime type to a SupportTypes index: 11 is double, 6
                    // int, 0 bool, 7 uint, 4 short and so on. For example, a node holding 3.5 has
                    // type double, matches index 11, and is written as the Double tag, eight value
                    // bytes, then the unit byte. Each branch ends with the unit as a single byte.
                    if (realType == SupportTypes[11])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Double);
                        binaryWriter.Write((double)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[6])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Int32);
                        binaryWriter.Write((int)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[0])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Boolen);
                        binaryWriter.Write((bool)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[7])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Uint32);
                        binaryWriter.Write((uint)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[4])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Short);
                        binaryWriter.Write((short)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[5])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.UShort);
                        binaryWriter.Write((ushort)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[8])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Long);
                        binaryWriter.Write((long)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[14])  // Support string.
                    {
                        binaryWriter.Write((byte)SaveNodeKind.String);
                        ParameterStringNode stringNode = parameterNode as ParameterStringNode;
                        // The text written is ValueCache, the same value whose type selected this
                        // branch.
                        binaryWriter.Write((string)stringNode.ValueCache);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[13])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.DateTime);
                        // DateTime is stored as the Int64 from ToBinary, which the reader's
                        // FromBinary turns back into the same value and Kind.
                        binaryWriter.Write(((DateTime)parameterNode.Value).ToBinary());
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[3])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Byte);
                        binaryWriter.Write((byte)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[2])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.SByte);
                        binaryWriter.Write((sbyte)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[9])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.ULong);
                        binaryWriter.Write((ulong)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[12])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Decimal);
                        binaryWriter.Write((decimal)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[10])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Float);
                        binaryWriter.Write((float)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[1])
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Char);
                        binaryWriter.Write((char)parameterNode.Value);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else if (realType == SupportTypes[15])      // Buffer
                    {
                        binaryWriter.Write((byte)SaveNodeKind.Buffer);
                        byte[] buffer = (byte[])parameterNode.Value;
                        // The array gets an explicit Int32 length before its bytes, because
                        // Write(byte[], int, int) writes no prefix; the reader allocates exactly
                        // that many bytes.
                        binaryWriter.Write(buffer.Length);      // Length
                        binaryWriter.Write(buffer, 0, buffer.Length);
                        binaryWriter.Write((byte)parameterNode.Unit);
                    }
                    else
                    {
                        Debug.Assert(false);        // 不支持的类型。
                    }
                    #endregion

                    #region 判断是否需要写入属性标识。
                    // Property and Verify records must follow the value record, because the reader
                    // attaches them to the node it created last.
                    if (parameterNode.ParameterProperty != null)
                    {
                        // 写入属性。
                        ParameterProperty parameterProperty = parameterNode.ParameterProperty;
                        binaryWriter.Write((byte)SaveNodeKind.Property);
                        binaryWriter.Write(parameterProperty.Id);

                        // Name and description pass through StringCache once and are stored back
                        // on the property. Save therefore changes the property, and later saves
                        // reuse the cached strings.
                        if (parameterProperty.NameCache == null)
                        {
                            parameterProperty.NameCache
                                = StringCache.Instance.WriteParseProperty(parameterProperty.Name);
                        }
                        if (parameterProperty.DescCache == null)
                        {
                            parameterProperty.DescCache =
                                StringCache.Instance.WriteParseProperty(parameterProperty.Desc);
                        }

                        binaryWriter.Write(parameterProperty.NameCache);
                        binaryWriter.Write(parameterProperty.DescCache);
                        // The three enum fields are written as four-byte ints; the reader reads
                        // them as Int32 and keeps only the low byte when converting back.
                        binaryWriter.Write((int)parameterProperty.EffectTime);
                        binaryWriter.Write((int)parameterProperty.Level);
                        binaryWriter.Write((int)parameterProperty.ShowType);
                    }
                    #endregion

                    #region 判定是否需要写入校验标识。
                    if (parameterNode.ParameterVerify != null)
                    {
                        // 写入校验表达式。
                        binaryWriter.Write((byte)SaveNodeKind.Verify);
                        IParameterVerify parameterVerify = parameterNode.ParameterVerify;
                        // Only the expression text is stored; Load rebuilds the verifier from it
                        // with ParameterVerifyFactory.Create.
                        binaryWriter.Write(parameterVerify.Expression);
                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// 从文件读取参数列表。
        /// </summary>
        /// <returns>读取到的参数列表。</returns>
        public override ParameterCategoryDictionary Load()
        {
            // A missing file returns null, the same result as an empty or invalid file, so callers
            // can't tell these cases apart.
            if (!this.Exists()) return null;

            #region 读文件。
            byte[] buffer = null;
            using (FileStream file = new FileStream(this.FileName, FileMode.Open))
            {
                // The whole file goes into one array because ReadBinaryReader needs the raw bytes
                // for the CRC as well as the reader over them.
                int length = (int)file.Length;
                buffer = new byte[length];
                file.Read(buffer, 0, length);
            }
            // An empty file gives a zero-length buffer and returns null before any header read.
            if (buffer == null || buffer.Length == 0) return null;
            #endregion

            #region 解开包装。
            // The reader walks the same array that is passed on for the CRC check.
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(buffer)))
            {
                return ReadBinaryReader(buffer, binaryReader);
            }
            #endregion
        }

        /// <summary>
        /// 读取二进制数据流中内容。
        /// </summary>
        /// <param name="binaryReader">二进制数据流对象。</param>
        private static ParameterCategoryDictionary ReadBinaryReader(byte[] buffer, BinaryReader binaryReader)
        {
            ParameterCategoryDictionary parameterCategoryDictionary = new ParameterCategoryDictionary();
            // A file shorter than the 22-byte header makes these reads throw EndOfStreamException
            // instead of returning null.
            char h1 = binaryReader.ReadChar();
            char h2 = binaryReader.ReadChar();
            int version = binaryReader.ReadInt32();
            int level = binaryReader.ReadInt32();
            int password = binaryReader.ReadInt32();
            int ip = binaryReader.ReadInt32();
            int crc = binaryReader.ReadInt32();
            // The CRC is recomputed over everything after the 22-byte header; for example, a
            // 142-byte file checks bytes 22 through 141, a 120-byte payload.
            int recrc = Crc32CheckNum.GetCRC32(buffer, 22, buffer.Length - 22);

            #region 确定数据是否有效。
            // Any header mismatch or CRC difference yields null rather than a partial dictionary.
            if (h1 != 'W' || h2 != 'H' || version != 1 || level != 0 || password != 0 || ip != 0 || crc != recrc)
            {
                return null;
            }
            #endregion

            #region 读节点。
            // Read() returns -1 at the end of the stream, which ends the loop; any other value is
            // narrowed to a byte and treated as the record tag.
            int headInt = binaryReader.Read();
            SaveNodeKind kind = (SaveNodeKind)(byte)headInt;
            // These three carry state across records: the current category, the node built by the
            // last value record, and the name from the last Node record.
            ParameterCategoryNode parameterCategoryNode = null;
            IParameterNode parameterNode = null;
            string parameterNodeName = string.Empty;

            while (headInt != -1)
            {
                kind = (SaveNodeKind)(byte)headInt;

                if (kind == SaveNodeKind.Category)
                {
                    string nodeName = binaryReader.ReadString();
                    parameterCategoryNode = new ParameterCategoryNode(nodeName);
                    // Later value records are added to this category until the next Category tag.
                    parameterCategoryDictionary.Add(nodeName, parameterCategoryNode);
                }
                else if (kind == SaveNodeKind.Node)
                {
                    // Only the name is kept here; the node itself is created by the value record
                    // that follows.
                    parameterNodeName = binaryReader.ReadString();
                }
                else if (kind == SaveNodeKind.Property)
                {
                    // A property belongs to the node from the most recent value record, so it must
                    // come after that record in the stream.
                    ParameterProperty parameterProperty = new ParameterProperty();
                    parameterProperty.Id = binaryReader.ReadInt32();
                    parameterProperty.NameCache = binaryReader.ReadString();
                    parameterProperty.DescCache = binaryReader.ReadString();
                    // Each field is stored as an Int32 but cast through byte, so only its low byte
                    // reaches the enum.
                    parameterProperty.EffectTime = (ParameterEffectTime)(byte)binaryReader.ReadInt32();
                    parameterProperty.Level = (ParameterLevel)(byte)binaryReader.ReadInt32();
                    parameterProperty.ShowType = (ParameterOperateWay)(byte)binaryReader.ReadInt32();
                    // ParseCache is called only after NameCache and DescCache have both been set
                    // from the stream.
                    parameterProperty.ParseCache();
                    parameterNode.ParameterProperty = parameterProperty;
                }
                else if (kind == SaveNodeKind.Verify)
                {
                    string expression = binaryReader.ReadString();
                    // The verifier is rebuilt from its expression and attached to the last value
                    // node.
                    parameterNode.ParameterVerify = ParameterVerifyFactory.Create(expression);
                }
                else if (kind == SaveNodeKind.Double)
                {
                    // Each value branch creates a node of the matching type, reads the value with
                    // the reader method for that width, and then reads the unit byte. It names the
                    // node with the last Node name and adds it to the current category. A value
                    // record before any Category record would find parameterCategoryNode still
                    // null.
                    parameterNode = new ParameterNode<double>();
                    parameterNode.Value = binaryReader.ReadDouble();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Int32)
                {
                    parameterNode = new ParameterNode<int>();
                    parameterNode.Value = binaryReader.ReadInt32();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Boolen)
                {
                    parameterNode = new ParameterNode<bool>();
                    parameterNode.Value = binaryReader.ReadBoolean();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Uint32)
                {
                    parameterNode = new ParameterNode<uint>();
                    parameterNode.Value = binaryReader.ReadUInt32();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Short)
                {
                    parameterNode = new ParameterNode<short>();
                    parameterNode.Value = binaryReader.ReadInt16();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.UShort)
                {
                    parameterNode = new ParameterNode<ushort>();
                    parameterNode.Value = binaryReader.ReadUInt16();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Long)
                {
                    parameterNode = new ParameterNode<long>();
                    parameterNode.Value = binaryReader.ReadInt64();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.String)
                {
                    // String nodes set ValueCache rather than Value, matching the writer, which
                    // writes ValueCache.
                    parameterNode = new ParameterStringNode();
                    ParameterStringNode stringValue = parameterNode as ParameterStringNode;
                    stringValue.ValueCache = binaryReader.ReadString();
                    stringValue.Unit = (ParameterUnit)binaryReader.ReadByte();
                    stringValue.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, (IParameterNode)stringValue);
                }
                else if (kind == SaveNodeKind.DateTime)
                {
                    parameterNode = new ParameterNode<DateTime>();
                    // FromBinary reverses the ToBinary Int64 written by Save.
                    parameterNode.Value = DateTime.FromBinary(binaryReader.ReadInt64());
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Byte)
                {
                    parameterNode = new ParameterNode<byte>();
                    parameterNode.Value = binaryReader.ReadByte();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.SByte)
                {
                    parameterNode = new ParameterNode<sbyte>();
                    parameterNode.Value = binaryReader.ReadSByte();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.ULong)
                {
                    parameterNode = new ParameterNode<ulong>();
                    parameterNode.Value = binaryReader.ReadUInt64();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Decimal)
                {
                    parameterNode = new ParameterNode<decimal>();
                    parameterNode.Value = binaryReader.ReadDecimal();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Float)
                {
                    parameterNode = new ParameterNode<float>();
                    parameterNode.Value = binaryReader.ReadSingle();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Char)
                {
                    parameterNode = new ParameterNode<char>();
                    parameterNode.Value = binaryReader.ReadChar();
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }
                else if (kind == SaveNodeKind.Buffer)
                {
                    parameterNode = new ParameterBufferNode();
                    // The length prefix comes first, then exactly that many bytes, matching the
                    // writer's Buffer record.
                    int length = binaryReader.ReadInt32();
                    byte[] bufferLocal = new byte[length];
                    binaryReader.Read(bufferLocal, 0, bufferLocal.Length);
                    parameterNode.Value = bufferLocal;
                    parameterNode.Unit = (ParameterUnit)binaryReader.ReadByte();
                    parameterNode.Name = parameterNodeName;
                    parameterCategoryNode.ParameterNodes.Add(parameterNodeName, parameterNode);
                }

                // The next tag is read here; reaching the end of the file ends the loop after the
                // last complete record.
                headInt = binaryReader.Read();
            }
            #endregion

            // Categories are added in the order they appear in the file.
            return parameterCategoryDictionary;
        }

        #endregion
    }
}
