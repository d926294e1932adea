/*
 * Checks the helper libraries against fixed inputs with known answers: three CRC variants and MD5
 * against standard check values, version and path string extensions, attribute lookup among an XML
 * element's direct children, and an encrypt-decrypt round trip of table text. Decryption with a
 * different key must fail. The tests are independent and share only the read-only check bytes.
 */
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using cctalklib.generate;
using Extension.String;
using Extension.Xml;
using Xunit;

// Checksums, string and XML helpers, table encryption.
public class LibraryTests
{
    /// <summary>
    /// The nine ASCII digits are the usual CRC check input, so each CRC variant must map them to
    /// its own catalogued check value.
    /// </summary>
    static readonly byte[] Check = Encoding.ASCII.GetBytes("123456789");

    [Fact]
    public void CrcGeneratorGivesTheStandardCheckValues()
    {
        Assert.Equal(0xCBF43926u, CRCGenerater.GetCRC(CRCGenerater.CRCType.CRC_32, Check));
        Assert.Equal(0xBB3Du, CRCGenerater.GetCRC(CRCGenerater.CRCType.CRC_16, Check));
        Assert.Equal(0x31C3u, CRCGenerater.GetCRC(CRCGenerater.CRCType.CRC_16_CCITT, Check));
    }

    [Fact]
    public void Md5HashAndCaseInsensitiveVerify()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", md5.checksum.MD5.GetMD5Hash("abc"));
        // Verification passes against an upper-case hex digest, so the comparison ignores case.
        Assert.True(md5.checksum.MD5.VerifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
        Assert.False(md5.checksum.MD5.VerifyMd5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
    }

    [Fact]
    public void CompareVersionPicksTheHigherVersion()
    {
        // Versions compare part by part, so the second parts 2 and 3 decide and "1.3" wins
        // although "1.2.3" has more parts.
        Assert.Equal("1.3", "1.2.3".CompareVersion("1.3"));
        Assert.Equal("1.0.0", "0.9".CompareVersion("0.8"));
        Assert.Equal("1.0.0", "1.x".CompareVersion("1.2"));
    }

    [Fact]
    public void PathHelpersSplitDirectoryAndExtension()
    {
        Assert.Equal("txt", "a/b/c.txt".GetExtension());
        Assert.Equal("a/b", "a/b/c.txt".GetDirectoryPath());
        // A path whose last segment has no extension comes back whole, not cut at its last slash.
        Assert.Equal("a/b/c", "a/b/c".GetDirectoryPath());
    }

    [Fact]
    public void XmlFindChildMatchesDirectChildrenByAttribute()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<r><a k='1'/><b/><a k='2' v='x'/></r>");
        // The first a has k='1' and b has no k, so only the third child matches, and a value no
        // child carries yields null.
        XmlNode found = doc.DocumentElement.FindChild("k", "2");
        Assert.Equal("x", found.GetAttribute("v"));
        Assert.Null(doc.DocumentElement.FindChild("k", "3"));
    }

    [Fact]
    public void RijndaelRoundTripNeedsTheSameKey()
    {
        // The Hangul attribute checks that non-ASCII text survives the round trip.
        string cipher = RijndaelAES.EncryptString("<Elhaz><data a='한글'/></Elhaz>", "YOUR_DATA_KEY");
        Assert.NotEqual("<Elhaz><data a='한글'/></Elhaz>", cipher);
        Assert.Equal("<Elhaz><data a='한글'/></Elhaz>", RijndaelAES.DecryptString(cipher, "YOUR_DATA_KEY"));
        // ThrowsAny also accepts subclasses of CryptographicException, whichever one the wrong key
        // raises.
        Assert.ThrowsAny<CryptographicException>(() => RijndaelAES.DecryptString(cipher, "OTHER_KEY"));
    }
}
