/*
 * Parses a sample vCard into a contact that already holds a city. It checks that a non-vCard
 * string is rejected and that each card field lands in its contact property, overwriting the old
 * city.
 */
using Pelbevio.InTouch.InTouchService.Contracts.Objects;
using Pelbevio.InTouch.XForms.Utils.VcfParser;
using Xunit;

namespace InTouch.Tests.Utils
{
    public class VcfParserTests
    {
        [Fact]
        public void AScannedVCardFillsTheContact()
        {
            const string card = "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Meier;Anna;;;\r\nORG:Spedition Nord\r\nTITLE:Disponentin\r\n"
                + "ADR;TYPE=WORK:;;Hafenstra\u00dfe 5;Hamburg;;20457;Germany\r\nTEL;TYPE=CELL:+49 170 1234567\r\n"
                + "TEL;TYPE=WORK:+49 40 765\r\n 4321\r\nEMAIL:anna.meier@nord.example\r\nEND:VCARD";
            var parser = new VcfParser();
            var contact = new Contact { City = "old" };

            Assert.False(parser.IsVcf("4012345678901"));
            Assert.True(parser.IsVcf(card));
            parser.Parse(contact, card);

            Assert.Equal("Anna Meier", contact.Name);
            Assert.Equal("Spedition Nord", contact.CompanyName);
            Assert.Equal("Disponentin", contact.Position);
            // ADR parts are read by position: after two empty fields come street, city, an empty
            // region, zip code and country.
            Assert.Equal("Hafenstra\u00dfe 5", contact.Street);
            Assert.Equal("Hamburg", contact.City);
            Assert.Equal("20457", contact.ZipCode);
            Assert.Equal("Germany", contact.Country);
            Assert.Equal("+49 170 1234567", contact.MobilePhoneNumber);
            Assert.Equal("+49 40 7654321", contact.PhoneNumber);
            Assert.Equal("anna.meier@nord.example", contact.Email);
        }
    }
}
