/*
 * Writes a message to standard error, pauses, then logs it at debug, warning or error level
 * depending on the method. Every method blocks its thread for 3000 ms before logging, so a caller
 * continues only after that pause. The two-argument error method writes one text and logs another,
 * so the shown and logged messages can differ.
 */
using Logging;
using System;
using Logging.Api;

namespace Shared
{
    class ConsoleQuoteMessageBoxQuote
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


        public void Show_DoNotWait(string text)
        {
            Console.Error.WriteLine(text);

            System.Threading.Thread.Sleep(3000);

            Logger.Debug($"<< '{text}'");
        }


        public void ShowWarning_DoNotWait(string text)
        {
            Console.Error.WriteLine(text);

            System.Threading.Thread.Sleep(3000);

            Logger.Warning($"<< '{text}'");
        }


        public void ShowError_DoNotWait(string text)
        {
            Console.Error.WriteLine(text);

            System.Threading.Thread.Sleep(3000);

            Logger.Error($"<< '{text}'");
        }


        public void ShowError_DoNotWait(string textToShow, string textForLogging)
        {
            Console.Error.WriteLine(textToShow);

            System.Threading.Thread.Sleep(3000);

            Logger.Error($"<< '{textForLogging}'");
        }
    }
}
