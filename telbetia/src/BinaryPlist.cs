/*
 * Reads and writes property lists in the binary format that starts with the eight ASCII bytes of
 * Header. Parse checks the header, reads the 32-byte trailer at the end of the buffer, and then
 * resolves objects recursively through the offset table, starting from the root index. Serialize
 * works in a fixed order. CollectObjects first flattens the tree into a list in which each
 * object's position is its reference index. WriteObjects then emits every object and records its
 * offset, and the offset table and trailer that follow describe that list. Both directions share
 * the PlistMarker nibble layout and the trailer field positions.
 */
using Crestron.SimplSharp.CrestronIO;
using System;
using System.Collections.Generic;
using System.Text;

namespace telbetia
{
    static class BinaryPlist
    {
        /// <summary>
        /// The high nibble of each object's first byte selects the type, and the low nibble carries
        /// a size or count. Nibble values 7, 9, 11, 14 and 15 have no member here, so ReadObject
        /// sends them to its default case.
        /// </summary>
        private enum PlistMarker
        {
            NullBoolFill,
            Integer = 1,
            Real = 2,
            Date = 3,
            Data = 4,
            StringA = 5,
            StringU = 6,
            Uid = 8,
            Array = 10,
            Set = 12,
            Dict = 13
        }
        /// <summary>
        /// Pairs a collected object with the byte offset that WriteObjects assigns it. The entry's
        /// position in the list is the reference number that other objects use to point at it.
        /// </summary>
        private sealed class PlistEntry
        {
            public PlistObject Value;
            public long Offset;
            public PlistEntry(PlistObject value)
            {
                this.Value = value;
            }
        }
        private sealed class PlistTrailer
        {
            public int OffsetIntSize, ObjectRefSize;
            public long ObjectCount, RootIndex, OffsetTableOffset;
            /// <summary>
            /// Reads the fields at byte offsets 6 through 31 of the trailer, the same positions
            /// WriteTrailer produces. The widths are 1, 1, 8, 8 and 8 bytes, all big-endian.
            /// </summary>
            public PlistTrailer(byte[] data, long start)
            {
                this.OffsetIntSize = (int)BinaryPlist.ReadBigEndian(data, start + 6L, 1);
                this.ObjectRefSize = (int)BinaryPlist.ReadBigEndian(data, start + 7L, 1);
                this.ObjectCount = BinaryPlist.ReadBigEndian(data, start + 8L, 8);
                this.RootIndex = BinaryPlist.ReadBigEndian(data, start + 16L, 8);
                this.OffsetTableOffset = BinaryPlist.ReadBigEndian(data, start + 24L, 8);
            }
        }
        /// <summary>
        /// Date values are stored as a count of seconds measured from this UTC instant.
        /// </summary>
        private static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly byte[] Header = Encoding.ASCII.GetBytes("bplist00");
        /// <summary>
        /// Throws if the first eight bytes differ from Header, or if the root object is not a
        /// dictionary. Nested objects are only read as the root's dictionary or array walk reaches
        /// them.
        /// </summary>
        public static PlistDocument Parse(byte[] data)
        {
            for (int i = 0; i < Header.Length; i++)
            {
                if (data[i] != Header[i])
                {
                    throw new System.Exception("Bad PList header");
                }
            }
            // The trailer always occupies the final 32 bytes, so its start is the buffer length
            // minus 32.
            PlistTrailer trailer = new PlistTrailer(data, data.Length - 32);
            PlistDictionary root = (BinaryPlist.ReadObject(data, trailer, trailer.RootIndex) as PlistDictionary);
            if (root == null)
            {
                throw new System.Exception("The plist data doesn't start with a root dictionary");
            }
            return new PlistDocument(root);
        }
        /// <summary>
        /// Accumulates count bytes, most significant first. For example, bytes 01 2C give (1
        /// &lt;&lt; 8) + 44 = 300. A count of 8 can yield a negative long if the top bit is set.
        /// </summary>
        private static long ReadBigEndian(byte[] data, long offset, int count)
        {
            long value = 0L;
            for (int i = 0; i < count; i++)
            {
                value <<= 8;
                value += data[offset + i];
            }
            return value;
        }
        /// <summary>
        /// Copies count bytes and reverses them on little-endian hosts, so BitConverter, which
        /// reads host order, decodes the big-endian value correctly.
        /// </summary>
        private static byte[] CopyBigEndian(byte[] data, long offset, int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(data, (int)offset, bytes, 0, count);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }
        /// <summary>
        /// Reads an integer object that follows a marker whose low nibble was 15, and advances
        /// offset past both the marker byte and the value. For example, a marker 0x11 gives a size
        /// of 1 &lt;&lt; 1 = 2 bytes.
        /// </summary>
        private static int ReadCount(byte[] data, ref long offset)
        {
            if ((PlistMarker)(data[offset] >> 4) != PlistMarker.Integer)
            {
                throw new Exception("Trying to read a value as Int, but it aint");
            }
            int size = 1 << (data[offset] & 15);
            offset += 1L;
            int count = (int)BinaryPlist.ReadBigEndian(data, offset, size);
            offset += size;
            return count;
        }
        /// <summary>
        /// Looks up the object's offset in the offset table, then decodes it by marker. Containers
        /// recurse through object references, so a deep or cyclic reference graph recurses to the
        /// same depth. Indices at or beyond ObjectCount throw.
        /// </summary>
        private static PlistObject ReadObject(byte[] data, PlistTrailer trailer, long index)
        {
            if (index >= trailer.ObjectCount)
            {
                throw new ArgumentOutOfRangeException("Object index is out of bounds");
            }
            // Each offset-table slot is OffsetIntSize bytes wide. With a width of 2, index 3 reads
            // 2 bytes at OffsetTableOffset + 6.
            long objectOffset = BinaryPlist.ReadBigEndian(data, trailer.OffsetTableOffset + index * trailer.OffsetIntSize, trailer.OffsetIntSize);
            PlistObject result = null;
            PlistMarker marker = (PlistMarker)(data[objectOffset] >> 4);
            int info = data[objectOffset] & 15;
            switch (marker)
            {
                case PlistMarker.NullBoolFill:
                    // Low nibbles other than 0, 8 and 9 leave result null, and that null is
                    // returned to the caller.
                    switch (info)
                    {
                        case 0:
                            result = new PlistNull();
                            break;
                        case 8:
                        case 9:
                            result = new PlistValue<bool>(info == 9);
                            break;
                    }
                    break;
                case PlistMarker.Dict:
                    {
                        result = new PlistDictionary();
                        long position = objectOffset + 1L;
                        // A count of 15 or more is stored as nibble 15 followed by a separate
                        // integer, and position then moves past that integer.
                        if (info == 15)
                        {
                            info = BinaryPlist.ReadCount(data, ref position);
                        }
                        for (int i = 0; i < info; i++)
                        {
                            // All key references come first, followed by all value references.
                            // With 2 entries and a 1-byte reference size, the keys are at position
                            // and position+1, and the values at position+2 and position+3.
                            long keyIndex = BinaryPlist.ReadBigEndian(data, position + (long)i * trailer.ObjectRefSize, trailer.ObjectRefSize);
                            // The key must decode to a string value. Any other type makes the
                            // as-cast give null before GetValue is called.
                            PlistValue<string> key = (BinaryPlist.ReadObject(data, trailer, keyIndex) as PlistValue<string>);
                            long valueIndex = BinaryPlist.ReadBigEndian(data, position + (long)(i + info) * trailer.ObjectRefSize, trailer.ObjectRefSize);
                            PlistObject value = BinaryPlist.ReadObject(data, trailer, valueIndex);
                            (result as PlistDictionary)[key.GetValue()] = value;
                        }
                        break;
                    }
                case PlistMarker.StringA:
                    {
                        long position = objectOffset + 1L;
                        if (info == 15)
                        {
                            info = BinaryPlist.ReadCount(data, ref position);
                        }
                        // For ASCII strings the count is a byte count.
                        result = new PlistValue<string>(Encoding.ASCII.GetString(data, (int)position, info));
                        break;
                    }
                case PlistMarker.StringU:
                    {
                        long position = objectOffset + 1L;
                        if (info == 15)
                        {
                            info = BinaryPlist.ReadCount(data, ref position);
                        }
                        // For UTF-16 strings the count is in 16-bit units, so the byte length is
                        // twice the count.
                        result = new PlistValue<string>(Encoding.BigEndianUnicode.GetString(data, (int)position, info * 2));
                        break;
                    }
                case PlistMarker.Uid:
                    // The low nibble holds the length minus one, so nibble 0 means a 1-byte UID.
                    result = new PlistUid(data, objectOffset + 1L, info + 1);
                    break;
                case PlistMarker.Integer:
                    // The payload is 1 << info bytes, from 1 up to 8, and it is truncated to int.
                    // An 8-byte value keeps only its low 32 bits.
                    result = new PlistValue<int>((int)BinaryPlist.ReadBigEndian(data, objectOffset + 1L, 1 << info));
                    break;
                case PlistMarker.Real:
                    // Low nibble 2 means a 4-byte single, widened to double. Low nibble 3 means an
                    // 8-byte double. Any other nibble throws.
                    if (info == 2)
                    {
                        byte[] bytes = BinaryPlist.CopyBigEndian(data, objectOffset + 1L, 4);
                        result = new PlistValue<double>(BitConverter.ToSingle(bytes, 0));
                    }
                    else
                    {
                        if (info != 3)
                        {
                            throw new NotImplementedException("BPlist real size not supported: count = " + info);
                        }
                        byte[] bytes = BinaryPlist.CopyBigEndian(data, objectOffset + 1L, 8);
                        result = new PlistValue<double>(BitConverter.ToDouble(bytes, 0));
                    }
                    break;
                case PlistMarker.Array:
                    {
                        long position = objectOffset + 1L;
                        if (info == 15)
                        {
                            info = BinaryPlist.ReadCount(data, ref position);
                        }
                        result = new PlistArray();
                        for (int i = 0; i < info; i++)
                        {
                            long itemIndex = BinaryPlist.ReadBigEndian(data, position + (long)i * trailer.ObjectRefSize, trailer.ObjectRefSize);
                            PlistObject item = BinaryPlist.ReadObject(data, trailer, itemIndex);
                            (result as PlistArray).Add(item);
                        }
                        break;
                    }
                case PlistMarker.Data:
                    {
                        long position = objectOffset + 1L;
                        if (info == 15)
                        {
                            info = BinaryPlist.ReadCount(data, ref position);
                        }
                        // PlistData receives the source buffer, the payload start and the byte
                        // length rather than a copied array.
                        result = new PlistData(data, position, info);
                        break;
                    }
                case PlistMarker.Date:
                    // Only an 8-byte date is decoded. Any other low nibble returns null.
                    if (info == 3)
                    {
                        byte[] bytes = BinaryPlist.CopyBigEndian(data, objectOffset + 1L, 8);
                        DateTime date = ReferenceDate.AddSeconds(BitConverter.ToDouble(bytes, 0));
                        result = new PlistValue<DateTime>(date);
                    }
                    break;
                default:
                    // Set markers and the undefined nibble values land here.
                    throw new NotImplementedException("BPlist Marker not supported: " + marker);
            }
            return result;
        }
        /// <summary>
        /// CollectObjects must run first because the reference size depends on the entry count.
        /// WriteObjects then fills in each Offset, and WriteOffsetTable reads those offsets
        /// afterward. The root is the first entry collected, which matches the zero root index that
        /// WriteTrailer writes.
        /// </summary>
        public static byte[] Serialize(PlistDocument document)
        {
            byte[] result;
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(Header, 0, Header.Length);
                List<PlistEntry> entries = new List<PlistEntry>();
                BinaryPlist.CollectObjects(entries, document.GetRoot());
                // The reference width is the fewest bytes that can hold the entry count. For
                // example, 300 entries give 2 bytes.
                int refSize = BinaryPlist.GetByteCount(entries.Count);
                BinaryPlist.WriteObjects(stream, entries, refSize);
                long offsetTableOffset = stream.Position;
                // The offset table starts right after the last object, so its own position is the
                // largest offset to encode.
                int offsetSize = BinaryPlist.GetByteCount(offsetTableOffset);
                BinaryPlist.WriteOffsetTable(stream, entries, offsetSize);
                BinaryPlist.WriteTrailer(stream, offsetSize, refSize, entries.Count, offsetTableOffset);
                result = new byte[stream.Length];
                Array.Copy(stream.GetBuffer(), result, (int)stream.Length);
            }
            return result;
        }
        /// <summary>
        /// Counts the bytes needed to hold a non-negative value, with a minimum of 1. For example,
        /// 300 (0x12C) shifts to 1 and then 0, giving 2. A negative value returns 0.
        /// </summary>
        private static int GetByteCount(long value)
        {
            if (value == 0L)
            {
                return 1;
            }

            int count = 0;
            while (value > 0L)
            {
                value >>= 8;
                count++;
            }
            return count;
        }
        /// <summary>
        /// Returns the power of two for an integer's byte width. For example, 300 hits the 0xFF00
        /// mask and gives exponent 1, which is 2 bytes. A negative int sign-extends into the high
        /// 32 bits and gives 3, which is 8 bytes.
        /// </summary>
        private static int GetIntegerSizeExponent(long value)
        {
            if ((value & ~0xFFFFFFFFL) != 0L)
            {
                return 3;
            }
            if ((value & 0xFFFF0000L) != 0L)
            {
                return 2;
            }
            if ((value & 0xFF00L) != 0L)
            {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// Performs a depth-first walk that adds an object only if no existing entry is equal to it
        /// by Equals. A dictionary adds itself, then all of its keys as string values, then its
        /// values, which fixes the reference numbering.
        /// </summary>
        private static void CollectObjects(List<PlistEntry> entries, PlistObject obj)
        {
            int index = BinaryPlist.IndexOf(entries, obj);
            if (index == -1)
            {
                entries.Add(new PlistEntry(obj));
                if (obj is PlistDictionary)
                {
                    PlistDictionary dictionary = (PlistDictionary)obj;
                    List<string> keys = dictionary.GetKeys();
                    foreach (string key in keys)
                    {
                        BinaryPlist.CollectObjects(entries, new PlistValue<string>(key));
                    }
                    foreach (string key in keys)
                    {
                        BinaryPlist.CollectObjects(entries, dictionary[key]);
                    }
                }
                else if (obj is PlistArray)
                {
                    PlistArray array = (PlistArray)obj;
                    foreach (PlistObject item in array)
                    {
                        BinaryPlist.CollectObjects(entries, item);
                    }
                }
            }
        }
        /// <summary>
        /// Linear search using Equals, so every lookup is proportional to the number of entries.
        /// </summary>
        private static int IndexOf(List<PlistEntry> entries, PlistObject obj)
        {
            int index = 0;
            foreach (PlistEntry current in entries)
            {
                if (current.Value.Equals(obj))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Records each entry's stream position just before writing it, so the offset table can
        /// point at it later.
        /// </summary>
        private static void WriteObjects(MemoryStream stream, List<PlistEntry> entries, int refSize)
        {
            foreach (PlistEntry current in entries)
            {
                current.Offset = stream.Position;
                BinaryPlist.WriteObject(stream, entries, current.Value, refSize);
            }
        }
        /// <summary>
        /// Writes one object, with references given as entry indices of refSize bytes. Counts and
        /// lengths of 15 or more are written as nibble 15 plus an inline integer, which is the form
        /// ReadCount expects. That inline integer gets no entry of its own.
        /// </summary>
        private static void WriteObject(MemoryStream stream, List<PlistEntry> entries, PlistObject obj, int refSize)
        {
            if (obj is PlistDictionary)
            {
                PlistDictionary dictionary = (PlistDictionary)obj;
                int countNibble = (dictionary.GetCount() < 15) ? dictionary.GetCount() : 15;
                stream.WriteByte((byte)(((int)PlistMarker.Dict << 4) + countNibble));
                if (dictionary.GetCount() >= 15)
                {
                    BinaryPlist.WriteObject(stream, entries, new PlistValue<int>(dictionary.GetCount()), refSize);
                }
                List<string> keys = dictionary.GetKeys();
                foreach (string key in keys)
                {
                    // The key and value lookups use the same Equals match as CollectObjects, so
                    // each one finds the entry collected earlier.
                    int keyIndex = BinaryPlist.IndexOf(entries, new PlistValue<string>(key));
                    BinaryPlist.WriteBigEndian(stream, keyIndex, refSize);
                }
                foreach (string key in keys)
                {
                    int valueIndex = BinaryPlist.IndexOf(entries, dictionary[key]);
                    BinaryPlist.WriteBigEndian(stream, valueIndex, refSize);
                }
            }
            else
            {
                if (obj is PlistArray)
                {
                    PlistArray array = (PlistArray)obj;
                    int countNibble = (array.GetCount() < 15) ? array.GetCount() : 15;
                    stream.WriteByte((byte)(((int)PlistMarker.Array << 4) + countNibble));
                    if (array.GetCount() >= 15)
                    {
                        BinaryPlist.WriteObject(stream, entries, new PlistValue<int>(array.GetCount()), refSize);
                    }
                    for (int i = 0; i < array.GetCount(); i++)
                    {
                        int itemIndex = BinaryPlist.IndexOf(entries, array[i]);
                        BinaryPlist.WriteBigEndian(stream, itemIndex, refSize);
                    }
                }
                else
                {
                    if (obj is PlistValue<string>)
                    {
                        string text = ((PlistValue<string>)obj).GetValue();
                        Encoding encoding = Encoding.ASCII;
                        PlistMarker marker = PlistMarker.StringA;
                        // A single character above 0x7F switches the whole string to UTF-16
                        // big-endian.
                        for (int i = 0; i < text.Length; i++)
                        {
                            char ch = text[i];
                            if (ch > '\u007f')
                            {
                                encoding = Encoding.BigEndianUnicode;
                                marker = PlistMarker.StringU;
                                break;
                            }
                        }
                        int byteCount = encoding.GetByteCount(text);
                        // The length is counted in characters for ASCII and in 16-bit units for
                        // UTF-16. For example, "é" encodes to 2 bytes, giving a length of 1.
                        int length = (marker == PlistMarker.StringA) ? byteCount : (byteCount / 2);
                        int lengthNibble = (length < 15) ? length : 15;
                        stream.WriteByte((byte)(((int)marker << 4) + lengthNibble));
                        if (length >= 15)
                        {
                            BinaryPlist.WriteObject(stream, entries, new PlistValue<int>(length), refSize);
                        }
                        stream.Write(encoding.GetBytes(text), 0, byteCount);
                    }
                    else
                    {
                        if (obj is PlistValue<int>)
                        {
                            int value = ((PlistValue<int>)obj).GetValue();
                            int sizeExponent = BinaryPlist.GetIntegerSizeExponent(value);
                            int size = 1 << sizeExponent;
                            stream.WriteByte((byte)(((int)PlistMarker.Integer << 4) + sizeExponent));
                            BinaryPlist.WriteBigEndian(stream, value, size);
                        }
                        else
                        {
                            if (obj is PlistUid)
                            {
                                byte[] uidBytes = ((PlistUid)obj).GetBytes();
                                // The nibble stores the UID length minus one, mirroring info + 1
                                // in ReadObject.
                                int sizeNibble = uidBytes.Length - 1;
                                stream.WriteByte((byte)(((int)PlistMarker.Uid << 4) + sizeNibble));
                                stream.Write(uidBytes, 0, uidBytes.Length);
                            }
                            else
                            {
                                if (obj is PlistData)
                                {
                                    byte[] dataBytes = ((PlistData)obj).GetBytes();
                                    int length = dataBytes.Length;
                                    int lengthNibble = (length < 15) ? length : 15;
                                    stream.WriteByte((byte)(((int)PlistMarker.Data << 4) + lengthNibble));
                                    if (length >= 15)
                                    {
                                        BinaryPlist.WriteObject(stream, entries, new PlistValue<int>(length), refSize);
                                    }
                                    stream.Write(dataBytes, 0, dataBytes.Length);
                                }
                                else
                                {
                                    throw new NotImplementedException("Cannot serialise " + obj.GetType().FullName);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Emits the low count bytes of value, most significant first. For example, 300 with a
        /// count of 2 writes 01 2C.
        /// </summary>
        private static void WriteBigEndian(MemoryStream stream, long value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                stream.WriteByte((byte)(value >> (count - 1 - i) * 8));
            }
        }
        private static void WriteOffsetTable(MemoryStream stream, List<PlistEntry> entries, int offsetSize)
        {
            foreach (PlistEntry current in entries)
            {
                BinaryPlist.WriteBigEndian(stream, current.Offset, offsetSize);
            }
        }
        /// <summary>
        /// The trailer layout is five zero bytes, one more zero byte, the offset width, the
        /// reference width, an 8-byte object count, an 8-byte root index of 0, and the 8-byte
        /// offset table position, 32 bytes in total.
        /// </summary>
        private static void WriteTrailer(MemoryStream stream, int offsetIntSize, int objectRefSize, int objectCount, long offsetTableOffset)
        {
            BinaryPlist.WriteBigEndian(stream, 0L, 5);
            stream.WriteByte(0);
            stream.WriteByte((byte)offsetIntSize);
            stream.WriteByte((byte)objectRefSize);
            BinaryPlist.WriteBigEndian(stream, objectCount, 8);
            BinaryPlist.WriteBigEndian(stream, 0L, 8);
            BinaryPlist.WriteBigEndian(stream, offsetTableOffset, 8);
        }
    }
}
