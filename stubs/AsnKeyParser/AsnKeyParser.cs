// Stand-in for AsnKeyParser, the key-file reader that src/_3G/_3GAPI.cs uses: it reads a DSA key
// from a DER file (PKCS#8 PrivateKeyInfo or X.509 SubjectPublicKeyInfo) into DSAParameters.
using System;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;

public class AsnKeyParser
{
    private readonly byte[] data;
    private int pos;

    public AsnKeyParser(string pathname)
    {
        data = File.ReadAllBytes(pathname);
    }

    /// <summary>
    /// PrivateKeyInfo ::= SEQUENCE { version, SEQUENCE { oid, SEQUENCE { p, q, g } }, OCTET STRING { INTEGER x } }.
    /// Y is computed as g^x mod p.
    /// </summary>
    public DSAParameters ParseDSAPrivateKey()
    {
        pos = 0;
        Expect(0x30);
        ReadInteger();
        DSAParameters param = ReadAlgorithm();
        Expect(0x04);
        param.X = PadLeft(ReadInteger(), param.Q.Length);
        param.Y = PadLeft(ModPow(param.G, param.X, param.P), param.P.Length);
        return param;
    }

    /// <summary>
    /// SubjectPublicKeyInfo ::= SEQUENCE { SEQUENCE { oid, SEQUENCE { p, q, g } }, BIT STRING { INTEGER y } }.
    /// </summary>
    public DSAParameters ParseDSAPublicKey()
    {
        pos = 0;
        Expect(0x30);
        DSAParameters param = ReadAlgorithm();
        Expect(0x03);
        pos++; // unused bits
        param.Y = PadLeft(ReadInteger(), param.P.Length);
        return param;
    }

    private DSAParameters ReadAlgorithm()
    {
        DSAParameters param = new DSAParameters();
        Expect(0x30);
        int len = Expect(0x06);
        pos += len;
        Expect(0x30);
        param.P = ReadInteger();
        param.Q = ReadInteger();
        param.G = PadLeft(ReadInteger(), param.P.Length);
        return param;
    }

    private int Expect(byte tag)
    {
        if (data[pos] != tag)
            throw new CryptographicException("Unexpected ASN.1 tag " + data[pos].ToString("x2") + " at " + pos);
        pos++;
        return ReadLength();
    }

    private int ReadLength()
    {
        int b = data[pos++];
        if (b < 0x80)
            return b;
        int n = b & 0x7f, len = 0;
        for (int i = 0; i < n; i++)
            len = (len << 8) | data[pos++];
        return len;
    }

    private byte[] ReadInteger()
    {
        int len = Expect(0x02);
        int start = pos;
        pos += len;
        while (len > 1 && data[start] == 0)
        {
            start++;
            len--;
        }
        byte[] value = new byte[len];
        Array.Copy(data, start, value, 0, len);
        return value;
    }

    // Left-pads a big-endian value with zeros to the given size.
    private static byte[] PadLeft(byte[] value, int size)
    {
        if (value.Length >= size)
            return value;
        byte[] padded = new byte[size];
        Array.Copy(value, 0, padded, size - value.Length, value.Length);
        return padded;
    }

    private static byte[] ModPow(byte[] g, byte[] x, byte[] p)
    {
        BigInteger r = BigInteger.ModPow(ToBig(g), ToBig(x), ToBig(p));
        byte[] le = r.ToByteArray();
        Array.Reverse(le);
        int skip = 0;
        while (skip < le.Length - 1 && le[skip] == 0)
            skip++;
        byte[] be = new byte[le.Length - skip];
        Array.Copy(le, skip, be, 0, be.Length);
        return be;
    }

    private static BigInteger ToBig(byte[] bigEndian)
    {
        byte[] le = new byte[bigEndian.Length + 1];
        for (int i = 0; i < bigEndian.Length; i++)
            le[i] = bigEndian[bigEndian.Length - 1 - i];
        return new BigInteger(le);
    }
}
