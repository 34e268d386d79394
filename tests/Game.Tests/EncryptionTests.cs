/*
 * Encrypts a text longer than one cipher block with KeyEncryption, then decrypts it with the same
 * seven arguments, checking the cipher differs and the text comes back.
 */
using Xunit;

namespace Game.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            string text = "A dragon's hoard of 28310 coins and 117 gems, kept well beyond a single cipher block.";
            string cipher = KeyEncryption.Encrypt(text, "test pass phrase", "test salt", "SHA1", 2, "0123456789abcdef", 256);

            Assert.NotEqual(text, cipher);
            Assert.Equal(text, KeyEncryption.Decrypt(cipher, "test pass phrase", "test salt", "SHA1", 2, "0123456789abcdef", 256));
        }
    }
}
