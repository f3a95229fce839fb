/*
 * Wraps a System.Speech recognition engine that listens for the phrase shape "renvara", then one
 * command, then up to ten spoken digits. The constructor builds the grammar, and Initialize then
 * loads it, binds the default microphone and subscribes the recognition handler; only after that
 * is StartRecognize useful. Each recognized phrase goes through ParseCommands, which dispatches on
 * the second word and raises SpeechEventHandler with an event kind and a digit string. A TEXT
 * event with the full phrase text follows. The constructor, Initialize, StartRecognize and
 * StopRecognize store exceptions in ErrorList instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Speech.Recognition;
using System.Collections.ObjectModel;

namespace IxroVio.Connection
{
    public class SpeechCommands
    {
        /// <summary>
        /// Becomes true only after RecognizeAsync returns without throwing, and false after a stop
        /// or a failed start or stop.
        /// </summary>
        public bool IsActive { get; set; } = false;

        /// <summary>
        /// Filled by the constructor and by the Initialize, StartRecognize and StopRecognize
        /// methods; nothing in this class clears it.
        /// </summary>
        public List<Exception> ErrorList = new List<Exception>();
        public SpeechRecognitionEngine sr;
        /// <summary>
        /// The lead-word, command and digit choice sets are kept as fields so UpdateCommands can
        /// rebuild the same grammar from them.
        /// </summary>
        Choices ch, ch2, ch3;
        public GrammarBuilder gb;

        /// <summary>
        /// When no handler is assigned, the ?.Invoke calls drop every event silently.
        /// </summary>
        public SpeechEvent SpeechEventHandler;

        public delegate void SpeechEvent(SpeechCommandsEvents ev, object data);

        public SpeechCommands()
        {
            try
            {
                sr = new SpeechRecognitionEngine();
                ch = new Choices(new String[] { "renvara" });

                gb = new GrammarBuilder();
                // The lead word must occur exactly once, as the first word of every accepted
                // phrase.
                gb.Append(ch, 1, 1);

                // Multi-word entries such as "cancel search" come back as separate words, which is
                // why ParseCommands checks the third word for them.
                ch2 = new Choices(new String[] { "open","search","cancel search", "dial", "close case", "minimize case" });
                gb.Append(ch2, 1, 1);

                ch3 = new Choices(new String[] { "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "zero" });
                // Zero to ten digits are allowed, so "renvara dial" alone still matches and yields
                // an empty number.
                gb.Append(ch3, 0, 10);
            }
            catch (Exception ex)
            {
                ErrorList.Add(ex);
            }
        }
        public void Initialize()
        {
            try
            {
                // If the constructor failed, gb or sr may be null, and the resulting exception
                // lands in ErrorList.
                Grammar g = new Grammar(gb);
                sr.LoadGrammar(g);
                sr.SetInputToDefaultAudioDevice();
                // Each call adds another subscription, so calling Initialize twice would handle
                // every phrase twice.
                sr.SpeechRecognized += sr_SpeechRecognized2;
            }
            catch (Exception ex)
            {
                ErrorList.Add(ex);
            }
        }

        public void StartRecognize()
        {
            try
            {
                // Multiple mode keeps recognizing phrase after phrase until StopRecognize is
                // called.
                sr.RecognizeAsync(RecognizeMode.Multiple);
                IsActive = true;
            }
            catch (Exception e)
            {
                ErrorList.Add(e);
                IsActive = false;
            }
        }
        public void StopRecognize()
        {
            try
            {
                // RecognizeAsyncStop lets the recognition in progress finish before the engine
                // stops.
                sr.RecognizeAsyncStop();
                IsActive = false;
            }
            catch (Exception e)
            {
                ErrorList.Add(e);
                IsActive = false;
            }
        }

        public void UpdateCommands()
        {
            // The state is captured before the reload; recognition is started afterwards only if
            // it was not active, otherwise the running engine continues with the reloaded grammar.
            bool running = IsActive;
            // This method has no try block, so engine exceptions propagate to the caller.
            sr.UnloadAllGrammars();

            gb = new GrammarBuilder();
            gb.Append(ch, 1, 1);
            gb.Append(ch2, 1, 1);
            gb.Append(ch3, 0, 10);
            Grammar g = new Grammar(gb);
            sr.LoadGrammar(g);


            if (!running)
            {
                StartRecognize();
            }
        }

        void sr_SpeechRecognized2(object sender, SpeechRecognizedEventArgs e)
        {
            // Command events are raised before the TEXT event for the same phrase.
            ParseCommands(e.Result.Words);
            SpeechEventHandler?.Invoke(SpeechCommandsEvents.TEXT, e.Result.Text);
        }


        void ParseCommands(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            // words[0] is the lead word and words[1] the command, so fewer than two words carry no
            // command.
            if (words.Count < 2)
            {
                return;
            }

            // For "renvara close case", words[1] is "close" and words[2] is "case", which raises
            // CLOSE_CURRENT.
            switch (words[1].Text.Trim())
            {
                case "open":
                    SpeechVoidOpen(words);
                    break;
                case "search":
                    SpeechVoidSearch(words);
                    break;
                case "cancel":
                    // The Count check keeps words[2] from being read past the end.
                    if (words.Count > 2 && words[2].Text.Contains("search"))
                    {
                        SpeechVoidCancelSearch(words);
                    }
                    break;
                case "close":
                    if (words.Count > 2 && words[2].Text.Contains("case"))
                    {
                        SpeechVoidCloseCurrent(words);
                    }
                    break;
                case "minimize":
                    if (words.Count > 2 && words[2].Text.Contains("case"))
                    {
                        SpeechVoidMinimizeCurrent(words);
                    }
                    break;
                case "dial":
                    SpeechVoidCall(words);
                    break;
            }
        }

        void SpeechVoidMinimizeCurrent(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            Console.WriteLine("Minimize current window");
            SpeechEventHandler?.Invoke(SpeechCommandsEvents.MINIMIZE_CURRENT, "");
        }

        void SpeechVoidCloseCurrent(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            Console.WriteLine("Close current window");
            SpeechEventHandler?.Invoke(SpeechCommandsEvents.CLOSE_CURRENT, ""); 
        }

        void SpeechVoidCall(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            // For "renvara dial five five one two", ParseNums returns "5512".
            string num = ParseNums(words);
            Console.WriteLine("Call to " + num);
            SpeechEventHandler?.Invoke(SpeechCommandsEvents.CALL, num);
        }
        void SpeechVoidCancelSearch(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            Console.WriteLine("Cancel search");
            SpeechEventHandler?.Invoke(SpeechCommandsEvents.CANCEL_SEARCH, "");
        }
        void SpeechVoidSearch(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            string num = ParseNums(words);
            Console.WriteLine("Search " + num);
            SpeechEventHandler?.Invoke(SpeechCommandsEvents.SEARCH, num);
        }
        void SpeechVoidOpen(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            string num = ParseNums(words);
            Console.WriteLine("Open " + num);
            SpeechEventHandler?.Invoke(SpeechCommandsEvents.OPEN, num);
        }

        string ParseNums(ReadOnlyCollection<RecognizedWordUnit> words)
        {
            string res = "";

            // Every word is scanned, including the lead word and the command, but only the ten
            // digit words add a character, in spoken order. A phrase without digits returns "".
            foreach (RecognizedWordUnit w in words)
            {
                switch (w.Text.Trim())
                {
                    case "one":
                        res += "1";
                        break;
                    case "two":
                        res += "2";
                        break;
                    case "three":
                        res += "3";
                        break;
                    case "four":
                        res += "4";
                        break;
                    case "five":
                        res += "5";
                        break;
                    case "six":
                        res += "6";
                        break;
                    case "seven":
                        res += "7";
                        break;
                    case "eight":
                        res += "8";
                        break;
                    case "nine":
                        res += "9";
                        break;
                    case "zero":
                        res += "0";
                        break;
                }
            }

            return res; 
        }
    }
}
