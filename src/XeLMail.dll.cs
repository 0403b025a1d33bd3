/*
 * Encrypts and decrypts strings with TripleDES and declares shared tables, enums and event
 * delegates for a mail component. RenvozaCrypto hashes a passphrase with MD5 to form the key,
 * encrypts ASCII text in ECB mode and returns Base64, and DeCrypt reverses those steps. Both
 * methods set Key and Mode on one provider instance held by the object.
 */
using System;
using System.Collections;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace AltaLio {
    public class RenvozaCrypto {
        // Methods
        public string DeCrypt(string SourceStr, string PrivateKey) {
            // MD5 yields 16 bytes, a valid two-key TripleDES key length; EnCrypt and DeCrypt need
            // the same passphrase to round-trip.
            this.des.Key = this.hashmd5.ComputeHash(Encoding.ASCII.GetBytes(PrivateKey));
            this.des.Mode = CipherMode.ECB;
            ICryptoTransform tranform = this.des.CreateDecryptor();
            // Input must be Base64 from EnCrypt, or FromBase64String throws FormatException; a
            // wrong key may make TransformFinalBlock throw on bad padding.
            byte[] newByte = Convert.FromBase64String(SourceStr);
            return Encoding.ASCII.GetString(tranform.TransformFinalBlock(newByte, 0, newByte.Length));
        }

        public string EnCrypt(string SourceStr, string PrivateKey) {
            this.des.Key = this.hashmd5.ComputeHash(Encoding.ASCII.GetBytes(PrivateKey));
            this.des.Mode = CipherMode.ECB;
            ICryptoTransform tranform = this.des.CreateEncryptor();
            ASCIIEncoding ascii = new ASCIIEncoding();
            // ASCII encoding turns each non-ASCII character into '?', so only ASCII text decrypts
            // back unchanged.
            byte[] newByte = Encoding.ASCII.GetBytes(SourceStr);
            return Convert.ToBase64String(tranform.TransformFinalBlock(newByte, 0, newByte.Length));
        }


        // Fields
        private TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
        private MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
    }
}
/// <summary>
/// Each static Hashtable field is null until code assigns one to it.
/// </summary>
internal class SharedTables {
    // Fields
    internal static Hashtable FirstTable;
    internal static Hashtable SecondTable;
    internal static Hashtable ThirdTable;
    internal static Hashtable FourthTable;
}

namespace AltaLio {
    public enum AuthenticationMode {
        // Fields
        None = 0,
        Basic = 1,
        NTLM = 2
    }

    public enum MailFormatList {
        // Fields
        Text = 0,
        Html = 1
    }

    public enum MailPriorityList {
        // Fields
        Low = 0,
        Normal = 1,
        High = 2
    }

    public delegate void MessageCreatedEventHandler(object sender, MessageCreatedEventArgs e);

    public enum ScrapeMethodList {
        // Fields
        Get = 0,
        Post = 1
    }

    public delegate void SendFailedEventHandler(object sender, SendFailedEventArgs e);

    public delegate void SendMailEventHandler(object sender, SendMailEventArgs e);

    public delegate void SendSuccessEventHandler(object sender, SendSuccessEventArgs e);
}
