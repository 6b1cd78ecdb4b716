/*
 * Fixes which inputs the Validation checks accept for e-mail addresses, GUIDs, yes/no words and
 * numbers, with null input returning false rather than throwing.
 */
using DorsaVio.Functions;
using Xunit;

namespace DorsaVio.Tests
{
    public class ValidationTests
    {
        [Fact]
        public void EMailAddressIsValidOnlyWhenItIsTheWholeAddress()
        {
            Assert.True(Validation._isValidEmail("anna@example.org"));
            // Only the bare address counts. A display-name form or text without "@" is rejected.
            Assert.False(Validation._isValidEmail("Anna <anna@example.org>"));
            Assert.False(Validation._isValidEmail("anna.example.org"));
            Assert.False(Validation._isValidEmail(""));
            Assert.False(Validation._isValidEmail(null));
        }

        [Fact]
        public void GuidNeedsDashes()
        {
            // Only the 36-character dashed form passes; the plain 32-digit form and short strings
            // fail.
            Assert.True(Validation._isGUID("3f2504e0-4f89-11d3-9a0c-0305e82c3301"));
            Assert.False(Validation._isGUID("3f2504e04f8911d39a0c0305e82c3301"));
            Assert.False(Validation._isGUID("12345"));
            Assert.False(Validation._isGUID(null));
            // The second argument decides whether this GUID counts as valid.
            Assert.False(Validation._isGUID("00000000-0000-0000-0000-000000000000", false));
            Assert.True(Validation._isGUID("00000000-0000-0000-0000-000000000000", true));
        }

        [Fact]
        public void BoolWordsAreTheStoredYesNoForms()
        {
            // Case does not matter. Digits, True/false, the German Ja/nein and ON/off are all
            // accepted, while the English "yes" is not.
            foreach (string word in new[] { "0", "1", "True", "false", "Ja", "nein", "ON", "off" })
            {
                Assert.True(Validation._isBool(word), word);
            }
            Assert.False(Validation._isBool("yes"));
            Assert.False(Validation._isBool(null));
        }

        [Fact]
        public void NumbersAreTold()
        {
            Assert.True(Validation._isNumeric("42"));
            // Neither "NaN" nor a blank string counts as a number.
            Assert.False(Validation._isNumeric("NaN"));
            Assert.False(Validation._isNumeric(" "));
        }
    }
}
