/// <summary>
/// Provides two transforms on caller-owned byte arrays: a reversible per-byte scramble, and an
/// LZO-style compressor with its matching decompressor. lzo_compress drives _do_compress, which
/// scans the input with a 16384-slot hash table of earlier positions and writes literal runs and
/// back-references. lzo_compress then writes the leftover tail as literals and closes the stream
/// with a three-byte end marker. lzo_decompress replays that instruction stream into out1 until it
/// meets the end marker. The hash table lives on the singleton and is set to -1 only when an
/// instance is built. Callers size every output buffer, and no method grows one.
/// </summary>
internal class CTEncrypt
{
    private static CTEncrypt m_Instance = null;
    /// <summary>
    /// Maps a 14-bit hash of four input bytes to the last position where that hash was seen; -1
    /// marks an empty slot. Entries left by an earlier _do_compress call stay in place. Every
    /// candidate is rechecked by distance and by bytes before use, so a leftover entry leads only
    /// to a genuine match or to none.
    /// </summary>
    private int[] dict = new int[0x4000];
    private CTEncrypt()
    {
        for (int i = 0; i < 0x4000; i++)
        {
            dict[i] = -1;
        }
    }

    public static CTEncrypt Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // Built on first access; after Destroy the next access builds a fresh instance
                // with an emptied table.
                m_Instance = new CTEncrypt();
            }
            return m_Instance;
        }
    }

    public static void Destroy()
    {
        m_Instance = null;
    }
    ~CTEncrypt()
    {
        dict = null;
    }
    #region 字节流专属

    ///<summary>
    ///文件内容每个字节都+1,累加完之后再按位取反
    ///</summary>
    public void Code_ShiftByte(ref byte[] in1, int nInLength)
    {
        for (int i = 0; i < nInLength; ++i)
        {
            in1[i]++;
            in1[i] ^= 0xFF;
        }
    }

    /// <summary>
    /// Inverse of Code_ShiftByte, applied to in1[nStart .. nStart+nInLength-1]: XOR first, then
    /// subtract one, with byte arithmetic wrapping. For example 0x00 encodes to 0x01 then 0xFE, and
    /// 0xFE decodes to 0x01 then 0x00; 0xFF encodes to 0x00 then 0xFF.
    /// </summary>
    public void Decode_ShiftByte(ref byte[] in1, int nStart, int nInLength)
    {
        for (int i = nStart; i < nStart + nInLength; i++)
        {
            in1[i] ^= 0xFF;
            in1[i]--;
        }
    }
    #endregion

    //--LZO压缩与解压算法--------------------------------------------
    public int _do_compress(ref byte[] in1, int nInLength, ref byte[] out1, ref int out_len)
    {
        int ip;
        int op;
        int in_end;
        int ip_end;
        int ii;

        op = 0;
        ip = 0;
        in_end = nInLength;
        // Scanning stops 13 bytes before the end so the lookahead reads while verifying a match
        // stay inside the input; those last bytes become the trailing literal run.
        ip_end = in_end - 13;
        ii = 0;

        // The first four bytes are never matched, so any literal run before the first match is at
        // least four bytes long. That is why the 1-3 literal case below always has an earlier
        // match byte to patch.
        ip += 4;

        while (true)
        {
            int m_pos = 0;
            uint m_off = 0;
            uint m_len = 0;

            uint dindex;
            //INDEX1
            dindex = (uint)((((((in1[ip + 3] << 6) ^ in1[ip + 2]) << 5) ^ in1[ip + 1]) << 5) ^ in1[ip]);
            dindex = ((33 * dindex) >> 5) & 0x3fff;

            bool bMatch = false;
            m_pos = dict[dindex];
            // A candidate counts only if its slot is filled, it lies before ip, and it is at most
            // 0xBFFF bytes back, the largest distance the format holds. A position at or after ip
            // gives a negative difference that becomes huge as uint, so the same test rejects it.
            if (m_pos >= 0 && (m_off = (uint)(ip - m_pos)) != 0 && m_off <= 0xbfff)
            {
                bool bTryMatch = true;
                // For distances over 0x0800 the fourth byte is checked early. On a mismatch a
                // second slot is tried under the same tests; it keeps the first slot's low 11 bits
                // and XORs them with 0x201F.
                if (m_off > 0x0800 && in1[m_pos + 3] != in1[ip + 3])
                {
                    //DINDEX2
                    dindex = (uint)(dindex & 0x7ff ^ (0x2000 | 0x1f));
                    m_pos = dict[dindex];
                    bTryMatch = m_pos >= 0 && (m_off = (uint)(ip - m_pos)) != 0 && m_off <= 0xbfff
                        && (m_off <= 0x0800 || in1[m_pos + 3] == in1[ip + 3]);
                }

                // Only three bytes are compared here; three is the shortest match written.
                if (bTryMatch &&
                    in1[m_pos] == in1[ip] &&
                    in1[m_pos + 1] == in1[ip + 1] &&
                    in1[m_pos + 2] == in1[ip + 2])
                {
                    bMatch = true;
                }
            }

            // No match: the slot remembers ip, and the byte joins the pending literal run.
            if (!bMatch)
            {
                dict[dindex] = ip;//DINDEX
                ip += 1;
                if (ip >= ip_end)
                    break;
                continue;
            }

            // The slot is updated on a match too, so it always points at the newest occurrence.
            dict[dindex] = ip;//DINDEX

            // Pending literals ii..ip-1 are flushed first. A run of 1-3 goes into the low two bits
            // of the byte two places back, which every match instruction leaves free for this
            // count. A run of 4-18 takes one byte, t-3. A longer run takes a zero byte, one more
            // zero per 255, then the remainder; for t = 300 the value 282 becomes 0, 0, 27.
            if (ip - ii > 0)
            {
                uint t;
                t = (uint)(ip - ii);
                if (t <= 3)
                {
                    out1[op - 2] = (byte)(out1[op - 2] | t);
                }
                else if (t <= 18)
                {
                    out1[op++] = (byte)(t - 3);
                }
                else
                {
                    uint tt = t - 18;
                    out1[op++] = (byte)(0);
                    while (tt > 255)
                    {
                        tt -= 255;
                        out1[op++] = (byte)(0);
                    }
                    out1[op++] = (byte)(tt);
                }
                do
                {
                    out1[op++] = in1[ii++];
                } while (--t > 0);
            }

            // Bytes 0-2 already match, and bytes 3-8 are compared next. Each test advances ip even
            // when it fails, so the ip-- below undoes the failing step. A mismatch at byte 3
            // leaves m_len 3; a mismatch at byte 8 gives 8.
            ip += 3;
            if (in1[m_pos + 3] != in1[ip++] ||
                in1[m_pos + 4] != in1[ip++] ||
                in1[m_pos + 5] != in1[ip++] ||
                in1[m_pos + 6] != in1[ip++] ||
                in1[m_pos + 7] != in1[ip++] ||
                in1[m_pos + 8] != in1[ip++])
            {
                ip--;
                m_len = (uint)(ip - ii);

                // Matches of 3-8 bytes take the smallest form for their distance. Up to 0x0800
                // they take two bytes, with (length-1) in the top three bits; beyond that they
                // take three bytes. A length 3 match at distance 1 becomes 0x40, 0x00.
                if (m_off <= 0x0800)
                {
                    m_off -= 1;
                    out1[op++] = (byte)(((m_len - 1) << 5) | ((m_off & 7) << 2));
                    out1[op++] = (byte)(m_off >> 3);
                }
                else if (m_off <= 0x4000)
                {
                    m_off -= 1;
                    out1[op++] = (byte)(32 | (m_len - 2));
                    // Shifting the offset left by 2 keeps the low two bits free for a trailing
                    // literal count; the decoder reads the two bytes little-endian and shifts
                    // right by 2.
                    out1[op++] = (byte)((m_off & 63) << 2);
                    out1[op++] = (byte)(m_off >> 6);
                }
                else
                {
                    // Distances above 0x4000 are stored minus 0x4000 with no extra -1. Bit 0x4000
                    // of the remainder goes into bit 3 of the first byte (value 8).
                    m_off -= 0x4000;
                    out1[op++] = (byte)(16 | ((m_off & 0x4000) >> 11) | (m_len - 2));
                    out1[op++] = (byte)((m_off & 63) << 2);
                    out1[op++] = (byte)(m_off >> 6);
                }
            }
            else
            {
                // All nine bytes matched, so the match is extended up to the end of input; m_pos
                // moves with ip so m_pos + 9 always faces ip.
                while (ip < in_end && in1[m_pos + 9] == in1[ip])
                {
                    m_pos += 1;
                    ip += 1;
                }
                m_len = (uint)(ip - ii);

                // Long matches always use the three-byte forms. A length too big for the first
                // byte (over 33 near, over 9 far) is written as an empty length field, one zero
                // per 255, then the remainder. For example, length 40 at distance 100 gives 32, 7,
                // 140, 1.
                if (m_off <= 0x4000)
                {
                    m_off -= 1;
                    if (m_len <= 33)
                    {
                        out1[op++] = (byte)(32 | (m_len - 2));
                    }
                    else
                    {
                        m_len -= 33;
                        out1[op++] = 32;
                        while (m_len > 255)
                        {
                            m_len -= 255;
                            out1[op++] = 0;
                        }
                        out1[op++] = (byte)(m_len);
                    }
                }
                else
                {
                    m_off -= 0x4000;
                    if (m_len <= 9)
                    {
                        out1[op++] = (byte)(16 | ((m_off & 0x4000) >> 11) | (m_len - 2));
                    }
                    else
                    {
                        m_len -= 9;
                        out1[op++] = (byte)(16 | ((m_off & 0x4000) >> 11));
                        while (m_len > 255)
                        {
                            m_len -= 255;
                            out1[op++] = 0;
                        }
                        out1[op++] = (byte)(m_len);
                    }
                }
                out1[op++] = (byte)((m_off & 63) << 2);
                out1[op++] = (byte)(m_off >> 6);
            }

            // Everything before ip is now written, so the next literal run starts here.
            ii = ip;
            if (ip >= ip_end)
                break;
        }

        out_len = op;
        return in_end - ii;

    }

    /// <summary>
    /// Builds a complete stream and returns the bytes written to out1. Inputs of 13 bytes or fewer
    /// skip the matcher; otherwise _do_compress runs first. The tail is written as literals, and
    /// the bytes 17, 0, 0 end the stream.
    /// </summary>
    public int lzo_compress(ref byte[] in1, int nInLength, ref byte[] out1)
    {
        int outlen = 0;
        int t;
        int m_outLen = 0;
        int nInLen = nInLength;
        if (nInLen <= 13)
        {
            t = nInLen;
        }
        else
        {
            t = _do_compress(ref in1, nInLength, ref out1, ref m_outLen);
            outlen += m_outLen;
        }

        if (t > 0)
        {
            int ii = (int)((nInLength - t) + 0);
            // When nothing has been written yet, a run of up to 238 literals is announced by one
            // byte, 17 + t; a 10-byte input starts with 27. The decoder looks for this form only
            // on the very first byte. Otherwise the run encoding of _do_compress is reused.
            if (outlen == 0 && t <= 238)
            {
                out1[outlen++] = (byte)(17 + t);
            }
            else if (t <= 3)
            {
                out1[outlen - 2] |= (byte)(t);
            }
            else if (t <= 18)
            {
                out1[outlen++] = (byte)(t - 3);
            }
            else
            {
                uint tt = (uint)(t - 18);
                out1[outlen++] = (byte)(0);
                while (tt > 255)
                {
                    tt -= 255;
                    out1[outlen++] = (byte)(0);
                }
                out1[outlen++] = (byte)(tt);
            }
            do
            {
                out1[outlen++] = in1[ii++];
            } while (--t > 0);
        }

        // End marker: it decodes as a far match with zero offset, which makes lzo_decompress
        // return.
        out1[outlen++] = (byte)(17);
        out1[outlen++] = (byte)(0);
        out1[outlen++] = (byte)(0);

        return outlen;
    }

    /// <summary>
    /// Decodes from in1[nStartIndex] into out1 from index 0 and returns the decoded length when it
    /// reaches the end marker. Only normal array indexing guards the buffers, so out1 must already
    /// hold the full output. A truncated or corrupt stream ends in IndexOutOfRangeException instead
    /// of a return. The flags below tell each pass of the loops which stage to enter.
    /// </summary>
    public int lzo_decompress(ref byte[] in1, int nStartIndex, ref byte[] out1)
    {
        int op = 0;
        int ip = 0;

        uint t = 0;

        int m_pos = 0;

        // Set when the first byte announced 1-3 literals; the first pass then goes straight to the
        // short literal copy in the inner loop.
        bool bFirstIf = false;
        // Set when the first byte's literals are copied, so the next byte is read as a match code.
        bool bIfCopyMatch = false;
        // Set when a code of 16 or more arrives where a literal-run length was expected; it is
        // then decoded as a match.
        bool bIfNoMatch = false;
        // Marks the short-distance form, which must use the byte-by-byte copy.
        bool bIfUp4 = false;
        // Set when a fixed two- or three-byte match is already copied, so the general match copy
        // is skipped.
        bool bIfRightCopyMatch = false;

        // A first byte above 17 carries a literal count of byte - 17; 27 means 10 literals follow.
        if (in1[(uint)nStartIndex + ip] > 17)
        {
            t = (uint)(in1[(uint)nStartIndex + ip++] - 17);
            if (t < 4)
            {
                bFirstIf = true;
            }
            else
            {
                do
                {
                    out1[op++] = in1[(uint)nStartIndex + ip++];
                } while (--t > 0);

                bIfCopyMatch = true;
            }
        }
        while (true)
        {
            if (!bFirstIf)
            {
                if (!bIfCopyMatch)
                {
                    t = in1[(uint)nStartIndex + ip++];
                    if (t >= 16)
                    {
                        bIfNoMatch = true;
                    }
                    if (!bIfNoMatch)
                    {
                        // Zero means an extended count: each further zero adds 255, and the next
                        // byte adds itself plus 15. So 0, 0, 27 gives 297, and 300 literals are
                        // copied.
                        if (t == 0)
                        {
                            while (in1[(uint)nStartIndex + ip] == 0)
                            {
                                t += 255;
                                ip++;
                            }

                            t += (uint)(15 + in1[(uint)nStartIndex + ip++]);
                        }

                        // A run holds t + 3 bytes: four are copied unconditionally, then t - 1
                        // more in blocks of four and then singly.
                        out1[op + (uint)0] = in1[(uint)nStartIndex + ip + (uint)0];
                        out1[op + (uint)1] = in1[(uint)nStartIndex + ip + (uint)1];
                        out1[op + (uint)2] = in1[(uint)nStartIndex + ip + (uint)2];
                        out1[op + (uint)3] = in1[(uint)nStartIndex + ip + (uint)3];

                        op += 4;
                        ip += 4;

                        if (--t > 0)
                        {
                            if (t >= 4)
                            {
                                do
                                {
                                    out1[op + (uint)0] = in1[(uint)nStartIndex + ip + (uint)0];
                                    out1[op + (uint)1] = in1[(uint)nStartIndex + ip + (uint)1];
                                    out1[op + (uint)2] = in1[(uint)nStartIndex + ip + (uint)2];
                                    out1[op + (uint)3] = in1[(uint)nStartIndex + ip + (uint)3];

                                    op += 4;
                                    ip += 4;
                                    t -= 4;
                                } while (t >= 4);
                                if (t > 0)
                                {
                                    do
                                    {
                                        out1[op++] = in1[(uint)nStartIndex + ip++];
                                    } while (--t > 0);
                                }
                            }
                            else
                            {
                                do
                                {
                                    out1[op++] = in1[(uint)nStartIndex + ip++];
                                } while (--t > 0);
                            }
                        }
                    }
                }
                if (!bIfNoMatch)
                {
                    bIfCopyMatch = false;

                    // Right after a literal run, a code below 16 means a three-byte match at
                    // distance 0x0801 + (t >> 2) + next byte × 4.
                    t = in1[(uint)nStartIndex + ip++];
                    if (t >= 16)
                    {
                        bIfNoMatch = true;
                    }

                    if (!bIfNoMatch)
                    {
                        m_pos = op - (1 + 0x0800);
                        m_pos -= (int)(t >> 2);
                        m_pos -= in1[(uint)nStartIndex + ip++] << 2;

                        out1[op++] = out1[m_pos++];
                        out1[op++] = out1[m_pos++];
                        out1[op++] = out1[m_pos];

                        bIfRightCopyMatch = true;
                    }
                }
            }
            while (true)
            {
                if (!bFirstIf)
                {
                    if (!bIfRightCopyMatch)
                    {
                        bIfNoMatch = false;

                        // Short-distance form: the distance is 1 + bits 2-4 of t + next byte × 8,
                        // and (t >> 5) + 1 bytes are copied; 0x40, 0x00 copies 3 bytes from one
                        // byte back.
                        if (t >= 64)
                        {
                            m_pos = op - 1;
                            m_pos -= (int)(t >> 2) & 7;
                            m_pos -= in1[(uint)nStartIndex + ip++] << 3;
                            t = (t >> 5) - 1;

                            bIfUp4 = true;
                        }
                        else if (t >= 32)
                        {
                            t &= 32 - 1;
                            if (t == 0)
                            {
                                while (in1[(uint)nStartIndex + ip] == 0)
                                {
                                    t += 255;
                                    ip++;
                                }
                                t += (uint)(31 + in1[(uint)nStartIndex + ip++]);

                            }

                            m_pos = op - 1;
                            m_pos -= (int)((in1[(uint)nStartIndex + ip + 0] + (in1[(uint)nStartIndex + ip + 1] << 8))) >> 2;

                            ip += 2;
                        }
                        else if (t >= 16)
                        {
                            m_pos = op;
                            m_pos -= ((int)t & 8) << 11;

                            t &= 7;
                            if (t == 0)
                            {
                                while (in1[(uint)nStartIndex + ip] == 0)
                                {
                                    t += 255;
                                    ip++;
                                }

                                t += (uint)(7 + in1[(uint)nStartIndex + ip++]);
                            }
                            m_pos -= (in1[(uint)nStartIndex + ip + (uint)0] + (in1[(uint)nStartIndex + ip + (uint)1] << 8)) >> 2;
                            ip += 2;

                            if (m_pos == op)
                            {
                                return op;
                            }
                            m_pos -= 0x4000;
                        }
                        else
                        {
                            m_pos = op - 1;
                            m_pos -= (int)(t >> 2);
                            m_pos -= in1[(uint)nStartIndex + ip++] << 2;

                            out1[op + (uint)0] = out1[m_pos + (uint)0];
                            out1[op + (uint)1] = out1[m_pos + (uint)1];
                            op += 2;
                            m_pos += 1;
                            bIfRightCopyMatch = true;
                        }

                        if (!bIfRightCopyMatch)
                        {
                            // Copies t + 2 bytes. Blocks of four are used only when the source is
                            // at least four bytes back, since a nearer source overlaps the bytes
                            // being written. The byte-by-byte branch handles that overlap: 'A'
                            // followed by a 5-byte match at distance 1 gives AAAAAA.
                            if (t >= 6 && op - m_pos >= 4 && bIfUp4 == false)
                            {
                                bIfUp4 = false;

                                out1[op + (uint)0] = out1[m_pos + (uint)0];
                                out1[op + (uint)1] = out1[m_pos + (uint)1];
                                out1[op + (uint)2] = out1[m_pos + (uint)2];
                                out1[op + (uint)3] = out1[m_pos + (uint)3];
                                op += 4;
                                m_pos += 4;
                                t -= 2;
                                do
                                {
                                    out1[op + (uint)0] = out1[m_pos + (uint)0];
                                    out1[op + (uint)1] = out1[m_pos + (uint)1];
                                    out1[op + (uint)2] = out1[m_pos + (uint)2];
                                    out1[op + (uint)3] = out1[m_pos + (uint)3];
                                    op += 4;
                                    m_pos += 4;
                                    t -= 4;
                                } while (t >= 4);
                                if (t > 0)
                                {
                                    do
                                    {
                                        out1[op++] = out1[m_pos++];
                                    } while (--t > 0);
                                }
                            }
                            else
                            {
                                bIfUp4 = false;

                                out1[op++] = out1[m_pos++];
                                out1[op++] = out1[m_pos++];

                                do
                                {
                                    out1[op++] = out1[m_pos++];
                                } while (--t > 0);
                            }
                        }
                    }
                    bIfRightCopyMatch = false;

                    // The low two bits of the byte two before ip give 0-3 literals following this
                    // match. Zero leaves the inner loop, and the next byte is then read as a
                    // literal-run code.
                    t = (uint)(in1[(uint)nStartIndex + ip - 2] & 3);

                    if (t == 0)
                    {
                        break;
                    }
                }
                bFirstIf = false;

                do
                {
                    out1[op++] = in1[(uint)nStartIndex + ip++];
                } while (--t > 0);
                // After a short literal copy the next byte is decoded directly as a match code.
                t = in1[(uint)nStartIndex + ip++];
            }
        }
    }
}
