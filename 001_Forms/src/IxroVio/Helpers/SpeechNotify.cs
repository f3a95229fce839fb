/*
 * Speaks notification sentences through System.Speech. The constructor picks the first installed
 * voice whose culture name contains "English", falls back to a fixed voice name, and lowers the
 * speaking rate. Each Say method builds a sentence and queues it with SpeakAsync. Any exception
 * inside the try blocks is logged through Logger.LightSave instead of being thrown.
 */
using IxroVio.Data;
using System;
using System.Speech.Synthesis;

namespace IxroVio.Helpers
{
    public class SpeechNotify
    {
        public SpeechSynthesizer sp;
        /// <summary>
        /// If construction fails, sp may stay null, or keep the default voice and rate. Later speak
        /// calls then fail inside their try blocks, where the failure is only logged.
        /// </summary>
        public SpeechNotify()
        {
            try
            {
                sp = new SpeechSynthesizer();
                string voice = "Microsoft David Desktop";
                foreach (var vc in sp.GetInstalledVoices())
                {
                    if (vc.VoiceInfo.Culture.EnglishName.IndexOf("English") > -1)
                    {
                        voice = vc.VoiceInfo.Name;
                        break;
                    }
                }

                sp.SelectVoice(voice);
                // Rate runs from −10 to 10, so −2 is somewhat slower than the default of 0.
                sp.Rate = -2;
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }

        public void SayBTEst(string name, string car)
        {
            // car.Insert(2, " ") splits the plate after its second character, so "AB123" is spoken
            // as "AB 123". The text is built outside the try, so a car that is null or shorter
            // than 2 characters throws to the caller.
            var text = "There is a new assignment for " + name + " - " + car.Insert(2, " ");
            try
            {
                sp.SpeakAsync(text);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }

        public void SayMsg(string msg)
        {
            var text = msg;
            try
            {
                sp.SpeakAsync(text);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }

        public void SayStatus(string car, string status)
        {
            var text = "There is a new car - " + car.Insert(2, " ") + " in status -  " + status;
            try
            {
                sp.SpeakAsync(text);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }

        public void SayParts(string car, string desc)
        {
            var text = "There is a new part recieved for " + car.Insert(2, " ") + " -  " + desc;
            try
            {
                sp.SpeakAsync(text);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }

        public void SayTask(string name, string car)
        {
            var text = "There is a new task for " + name;
            try
            {
                sp.SpeakAsync(text);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }

        internal void SayCatIn(string v1, string v2)
        {
            var text = "There is a cut in parts for " + v1;
            try
            {
                sp.SpeakAsync(text);
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }

        /// <summary>
        /// Cancels both the sentence being spoken and every queued SpeakAsync sentence.
        /// </summary>
        public void StopSpeach()
        {
            try
            {
                sp.SpeakAsyncCancelAll();
            }
            catch (Exception ex)
            {
                Logger.LightSave(ex);
            }
        }
    }
}
