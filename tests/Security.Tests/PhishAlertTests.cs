using System;
using System.Collections.Generic;
using Configuration.Structs;
using PhishAlert.Extension;
using PhishAlert.OP;
using PhishAlert.OP.Rfc822AndMime;
using SelraNor.NonAutoupdate;
using Xunit;

namespace Security.Tests
{
    public class PhishAlertTests
    {
        /// <summary>
        /// Both the server verdict and the M365 verdict get the same value, so each test states one
        /// verdict.
        /// </summary>
        private static EmailClassificationAndComment Classified(EmailClassificationRadioButtonType type, string comment = "")
        {
            return new EmailClassificationAndComment { EmailClassificationRadioButtonType_ForOurHttpsServer = type, EmailClassificationRadioButtonType_ForM365 = type, Comment = comment };
        }

        [Fact]
        public void ReportAddressesGoToToAndTheVendorsToBcc()
        {
            // This covers padding that must be trimmed, a blank entry that must be dropped, and
            // the vendor address in another case, which must still be recognised.
            var forwardInfo = new ReportNonSimulated_ForwardInfo { Emails = new[] { " soc@customer.example ", ToAndBccComputer.DALNOLIX_REPORT_EMAIL_US.ToUpperInvariant(), " " } };
            // A Spam verdict adds these addresses; the empty entry between the commas is skipped.
            var settings = new PabInitializeJsonStruct { email_forward_spam = "spam1@customer.example, ,spam2@customer.example" };

            new ToAndBccComputer().GetToAndBcc(forwardInfo, settings, Classified(EmailClassificationRadioButtonType.Spam), out var to, out var bcc);
            // Addresses are joined with ';', the forward addresses first, then the spam ones.
            Assert.Equal("soc@customer.example;spam1@customer.example;spam2@customer.example", to);
            // The vendor address goes to Bcc as it was given, with its case unchanged.
            Assert.Equal(ToAndBccComputer.DALNOLIX_REPORT_EMAIL_US.ToUpperInvariant(), bcc);

            // With only the vendor's address, it moves to To so that the mail has a recipient.
            new ToAndBccComputer().GetToAndBcc(new ReportNonSimulated_ForwardInfo { Emails = new[] { ToAndBccComputer.DALNOLIX_REPORT_EMAIL_EU } }, settings, Classified(EmailClassificationRadioButtonType.Phish_Suspicious), out to, out bcc);
            Assert.Equal(ToAndBccComputer.DALNOLIX_REPORT_EMAIL_EU, to);
            // With no Bcc left, it is null rather than an empty string.
            Assert.Null(bcc);
        }

        [Fact]
        public void TheVerdictGoesBeforeAndTheHeadersAfterTheBody()
        {
            var settings = new PabInitializeJsonStruct();
            settings.gamification_terms.user_comments_texts.email_body_texts.reporter_label = "Reported by";
            var prepender = new MailItemBodyPrepender(settings, Classified(EmailClassificationRadioButtonType.Spam, "<b>odd</b>"), "Jo <jo@customer.example>");

            // The separator is 40 dashes, and the reporter line ends with a space before its CRLF.
            Assert.StartsWith("\r\n----------------------------------------\r\nReported by: Jo <jo@customer.example> \r\n", prepender.PrependPlainTextToEmailPlainTextBody("Hi"));
            Assert.EndsWith("----------------------------------------\r\n\r\nHi", prepender.PrependPlainTextToEmailPlainTextBody("Hi"));
            var html = prepender.PrependHtmlToEmailHtmlBody("<html><body class=x>Hi</body></html>");
            // The block goes right after the opening body tag, and the tag keeps its attributes.
            Assert.StartsWith("<html><body class=x><div>", html);
            Assert.Contains("Spam", html);
            // The user's comment is HTML-encoded, so markup in it is shown as text.
            Assert.Contains("&lt;b&gt;odd&lt;/b&gt;", html);
            // The HTML form ends its lines with Environment.NewLine, while the plain text form
            // always uses CRLF.
            Assert.EndsWith("</div>\r\nHi</body></html>".Replace("\r\n", Environment.NewLine), html);

            var postpender = new MailItemBodyPostpender(settings);
            Assert.Equal("Hi\r\n\r\n----------------------------------------\r\nX-A: <1>", postpender.PostpendPlainTextToEmailPlainTextBody("Hi", "X-A: <1>"));
            // An upper-case BODY tag is still found; the headers go just before the closing tag.
            var postpended = postpender.PostpendHtmlToEmailHtmlBody("<BODY>Hi</BODY>", "X-A: <1>");
            Assert.StartsWith("<BODY>Hi<div>", postpended);
            // Headers are HTML-encoded inside a pre element.
            Assert.Contains("X-A: &lt;1&gt;</pre>", postpended);
            Assert.EndsWith("</BODY>", postpended);
        }

        [Fact]
        public void HeadersAreRemovedWithTheirFoldedLines()
        {
            var remover = new Rfc822HeaderRemover();
            const string mime = "MIME-Version: 1.0\r\nContent-Type: multipart/mixed;\r\n\tboundary=\"b\"\r\nSubject: s\r\n\r\nbody";

            // The folded continuation line goes out with its header.
            Assert.Equal("MIME-Version: 1.0\r\nSubject: s\r\n\r\nbody", remover.RemoveHeader(mime, "Content-Type"));
            // MIME-Version is left in place, and header names are matched case-sensitively.
            Assert.Equal(mime, remover.RemoveHeader(mime, "MIME-Version"));
            Assert.Equal(mime, remover.RemoveHeader(mime, "content-type"));
            // Only the first of two equal headers is removed.
            Assert.Equal("A: 1\r\nB: 2\r\nX-A: 3\r\n", remover.RemoveHeader("A: 1\r\nX-A: 3\r\nB: 2\r\nX-A: 3\r\n", "X-A"));

            var eml = "From: a\r\nContent-Type: application/ms-tnef; name=\"winmail.dat\"\r\nContent-Transfer-Encoding: binary\r\nContent-Type: text/plain\r\n\r\nx";
            // Every Content- header is removed, including both Content-Type lines.
            Assert.Equal("From: a\r\n\r\nx", new FromEml_ContentMinusRemover().RemoveContentMinus(eml));
        }

        [Fact]
        public void TheReadMessageTabIsMadeVisible()
        {
            const string xml = "<customUI xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\"><ribbon><tabs><tab idMso=\"TabReadMessage\" getVisible=\"GetVisible\"/><tab idMso=\"TabMail\" getVisible=\"GetVisible\"/></tabs></ribbon></customUI>";

            var modified = new RibbonXmlModifier().SetTabVisible(xml, "TabReadMessage");

            // Only the named tab has its getVisible callback replaced by visible="true"; the
            // output is written back with " />".
            Assert.Contains("<tab idMso=\"TabReadMessage\" visible=\"true\" />", modified);
            Assert.Contains("<tab idMso=\"TabMail\" getVisible=\"GetVisible\" />", modified);
            // Input that is not XML gives an empty string, not an exception.
            Assert.Equal(string.Empty, new RibbonXmlModifier().SetTabVisible("<not xml", "TabReadMessage"));
        }

        [Fact]
        public void TheCommentsFileAndTheM365SubjectCarryTheVerdict()
        {
            // CRLF in the comment becomes \n, and Phish_Suspicious is written as "Phish".
            Assert.Equal("{\"user_disposition_value\":\"Phish\",\"comment\":\"line 1\\nline 2\"}", new UserCommentsJsonFile().GetFileContent(Classified(EmailClassificationRadioButtonType.Phish_Suspicious, "line 1\r\nline 2")));
            Assert.Equal("{\"user_disposition_value\":\"Unknown\",\"comment\":\"\"}", new UserCommentsJsonFile().GetFileContent(Classified(EmailClassificationRadioButtonType.Unknown)));

            var settings = new PabInitializeJsonStruct { send_to_microsoft_addin = true, email_forward_microsoft_addin = "  " };
            // M365 needs both the switch and a non-blank address; an address of only spaces counts
            // as none.
            Assert.False(ReporterToM365.IsM365Enabled(settings));
            settings.email_forward_microsoft_addin = "m365@customer.example";
            Assert.True(ReporterToM365.IsM365Enabled(settings));
            settings.send_to_microsoft_addin = false;
            Assert.False(ReporterToM365.IsM365Enabled(settings));
        }

        [Fact]
        public void EveryValueOfAHeaderIsFoundAndUnfolded()
        {
            // The body after the blank line holds a look-alike header that must not be found.
            const string headers = "Received: from a\r\n\tby b\r\nX-PHISH-CRID: first\r\nx-phish-crid:  second \r\nSubject: s\r\n\r\nX-PHISH-CRID: in the body\r\n";

            // Names match in any case, values are trimmed, and they come back in header order.
            Assert.Equal(new[] { "first", "second" }, ItemHeadersExtension.GetHeaderValues(headers, "X-PHISH-CRID"));
            // Folded lines are joined with a single space.
            Assert.Equal(new[] { "from a by b" }, ItemHeadersExtension.GetHeaderValues(headers, "Received"));
            Assert.Empty(ItemHeadersExtension.GetHeaderValues(headers, "X-TRAIN-TNID"));
            // Null headers give an empty result, not an exception.
            Assert.Empty(ItemHeadersExtension.GetHeaderValues(null, "X-TRAIN-TNID"));
        }
    }

    public class CampaignIdAnswerTests : IClassFixture<VendorServerFixture>
    {
        private const string Key = "0123456789abcdef0123456789abcdefUS";

        private readonly VendorServerFixture vendorServer;

        public CampaignIdAnswerTests(VendorServerFixture vendorServer)
        {
            this.vendorServer = vendorServer;
        }

        private static WebResult Report(ApiAccess.ApiType apiType, string name, string value)
        {
            return new ApiAccess().ApiCall(apiType, Key, new Dictionary<string, object> { { name, value } });
        }

        [Fact]
        public void OnlyTheServersAnswerMakesAnIdValidOrInvalid()
        {
            // This class has no constructor that writes the ini, so the test writes it itself.
            vendorServer.WriteOverrideIni();
            Assert.True(Report(ApiAccess.ApiType.ReportTrainingVideosEmail, "tnid", "d52f7a18-6e3c-4b90-a1d7-8f2c4e6b0a35").IsValidTnid());
            var unknown = Report(ApiAccess.ApiType.ReportSimulated, "crid", "unknown");
            Assert.True(unknown.IsInvalidCridOrTnid());
            Assert.False(unknown.IsValidTnid());
            Assert.False(Report(ApiAccess.ApiType.ReportSimulated, "crid", "a7c3e9f1-2b4d-4e6a-8c10-5d7f9b1e3a20").IsInvalidCridOrTnid());

            OverrideIni.Write("NonAutoupdate_BaseUri=http://127.0.0.1:1/api/v1/phishalert/");
            var unreachable = Report(ApiAccess.ApiType.ReportSimulated, "crid", "unknown");
            // An unreachable server gives neither answer, so an unanswered call never marks an id
            // invalid.
            Assert.False(unreachable.IsInvalidCridOrTnid());
            Assert.False(unreachable.IsValidTnid());
        }
    }
}
