/*
 * Wraps a scan engine behind a single object: callers pick what to scan and stop or tear down the
 * run through methods that forward to static Module1 calls, and results come back as typed .NET
 * events. Construction takes a mode, and any nonzero mode also publishes the object as the static
 * g_instance. The constructor resets that published instance's stop flag, log counter and per-app
 * ids, so one static object carries shared run state across instances. Each Send method raises its
 * matching event with this object as sender, does nothing when no one has subscribed, and only
 * SendDownloadMedia hands a value back. The class itself enforces no order between its control
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;

namespace UltDataLibs.DataAnalysis
{
    /// <summary>
    /// Derives from AnalysisBase. Every event here is backed by a field on this instance, so
    /// handlers must be attached to the same object whose Send methods are later called.
    /// </summary>
    public class DataAnalysisWrapper : AnalysisBase
    { 
		/// <summary>
		/// Static and shared by all instances. Only a constructor with a nonzero mode assigns it,
		/// so it stays null until one such object exists. After that it keeps pointing at the most
		/// recent one.
		/// </summary>
		public static DataAnalysisWrapper g_instance = null;
        /// <summary>
        /// One static Mutex per messaging app, shared by every instance in the process. A Mutex is
        /// owned by the thread that acquires it, so that same thread must release it.
        /// </summary>
        public static Mutex _mutWechat = new System.Threading.Mutex();
        public static Mutex _mutLine = new System.Threading.Mutex();
        public static Mutex _mutWhatsapp = new System.Threading.Mutex();
        public static Mutex _mutInstagram = new System.Threading.Mutex();
        public static Mutex _mutKakaoTalk = new System.Threading.Mutex();
        public static Mutex _mutKik = new System.Threading.Mutex();
        public static Mutex _mutViber = new System.Threading.Mutex();

        /// <summary>
        /// Neither path is set by the constructor, so both stay null until a caller assigns them.
        /// </summary>
        public string strLogPath;
        public string strTmpPath;
        /// <summary>
        /// Created empty by each constructor, so every new instance starts with its own empty map
        /// and list.
        /// </summary>
        public Dictionary<Int32, Int32> logDict = null;
        public List<string> listVoiceMemoId = null;
        /// <summary>
        /// Holds the mode passed to the constructor. The constructor also compares it with zero to
        /// decide whether this object becomes g_instance.
        /// </summary>
        public int m_iMode;
        /// <summary>
        /// Cleared on construction and set by either Stop method. Both Stop methods write it on
        /// this object and on g_instance.
        /// </summary>
        public bool m_bStop;
        public int m_iLogNum;
        /// <summary>
        /// Each per-app id starts at -1 on construction. The constructor also writes -1 into the
        /// same fields of g_instance.
        /// </summary>
        public int m_iUniqueIdWechat;
        public int m_iUniqueIdLine;
        public int m_iUniqueIdWhatsapp;
        public int m_iUniqueIdInstagram;
        public int m_iUniqueIdKakaoTalk;
        public int m_iUniqueIdKik;
        public int m_iUniqueIdViber;

        /// <summary>
        /// With iMode = 3, the object registers itself as g_instance first, then sets its own
        /// fields, then resets g_instance's fields; those are the same fields again, so the values
        /// are unchanged. With iMode = 0, g_instance is left as it was, and if an earlier
        /// nonzero-mode object exists, its counters and stop flag are reset by this construction.
        /// </summary>
        public DataAnalysisWrapper(int iMode)
        {
            // A zero mode skips registration, so such an object never becomes the target of
            // g_instance writes made elsewhere.
            if (0 != iMode)
                DataAnalysisWrapper.g_instance = this;

            m_iMode = iMode;
            m_bStop = false;
            m_iLogNum = 0;
            m_iUniqueIdWechat = -1;
            m_iUniqueIdLine = -1;
            m_iUniqueIdWhatsapp = -1;
            m_iUniqueIdKakaoTalk = -1;
            m_iUniqueIdInstagram = -1;
            m_iUniqueIdKik = -1;
            m_iUniqueIdViber = -1;
            logDict = new Dictionary<Int32, Int32>();
            listVoiceMemoId = new List<string>();

            // Runs whenever any object has ever been registered, even when this constructor did
            // not register itself. The reset therefore reaches the shared instance in both modes.
            if (null != DataAnalysisWrapper.g_instance)
            {
                DataAnalysisWrapper.g_instance.m_bStop = false;
                DataAnalysisWrapper.g_instance.m_iLogNum = 0;
                DataAnalysisWrapper.g_instance.m_iUniqueIdWechat = -1;
                DataAnalysisWrapper.g_instance.m_iUniqueIdLine = -1;
                DataAnalysisWrapper.g_instance.m_iUniqueIdWhatsapp = -1;
                DataAnalysisWrapper.g_instance.m_iUniqueIdInstagram = -1;
                DataAnalysisWrapper.g_instance.m_iUniqueIdViber = -1;
                DataAnalysisWrapper.g_instance.m_iUniqueIdKakaoTalk = -1;
                DataAnalysisWrapper.g_instance.m_iUniqueIdKik = -1;
            }
        }

        /// <summary>
        /// Returns the mode stored at construction. It is not affected by later changes to
        /// g_instance.
        /// </summary>
        public int GetAnalysisMode()
        {
            return m_iMode;
        }

        /// <summary>
        /// Only forwards to Module1.UninitPackageData. It does not raise eventAnalysisUninit;
        /// callers who want that event call SendAnalysisUninit themselves.
        /// </summary>
        public void Uninit()
        {
            Module1.UninitPackageData();
        }

        /// <summary>
        /// Sets the stop flag here and on g_instance and always returns 0, without calling into
        /// Module1. Code that watches m_bStop is the only thing that sees the request.
        /// </summary>
        public int StopAnalysis_UI()
        {
            m_bStop = true;
            // The two writes differ only when this object was built with mode 0. In that case the
            // shared instance is flagged too.
            DataAnalysisWrapper.g_instance.m_bStop = true;
            return 0;
        }

        /// <summary>
        /// Sets the same two flags as StopAnalysis_UI, then calls Module1.StopPackage. The return
        /// value is whatever that call returns.
        /// </summary>
        public int StopAnalysis_Dll()
        {
            m_bStop = true;
            DataAnalysisWrapper.g_instance.m_bStop = true;
            return Module1.StopPackage();
        }

        /// <summary>
        /// The cast keeps the enum's numeric value. EnumScanType members must therefore line up
        /// numerically with the ScanType values Module1 expects. Returns Module1.AddTypeNeedScan's
        /// result unchanged.
        /// </summary>
        public int AddScanType(EnumScanType third_type)
        {
            return Module1.AddTypeNeedScan((ScanType)third_type);
        }

        /// <summary>
        /// Forwards to Module1.AddPackageFileFinish with no return value. Any outcome has to come
        /// back through the events.
        /// </summary>
        public void AddFinish()
        {
            Module1.AddPackageFileFinish();
        }

        /// <summary>
        /// The progress value is a double passed through unchanged. No range is checked here, so
        /// callers decide the scale.
        /// </summary>
        public event AnalysisProgressEventHandler eventAnalysisProgress;
        /// <summary>
        /// Each raise_ helper copies the delegate to a local before the null check. A handler
        /// removed after the check therefore cannot cause a null call, because the copy is what
        /// gets invoked.
        /// </summary>
        protected void raise_eventAnalysisProgress(object value0, double value1)
        {
            AnalysisProgressEventHandler eh = eventAnalysisProgress;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        /// <summary>
        /// The Send methods are the public way to raise events and pass this object as sender. With
        /// no subscribers the call simply returns.
        /// </summary>
        public void SendAnalysisProgress(double percent)
        {
            if (eventAnalysisProgress != null)
            {
                eventAnalysisProgress(this, percent);				
            }
        }

        /// <summary>
        /// Carries an integer code that is handed to subscribers unchanged; nothing here interprets
        /// it.
        /// </summary>
        public event AnalysisErrorEventHandler eventAnalysisError;
        protected void raise_eventAnalysisError(object value0, int value1)
        {
            AnalysisErrorEventHandler eh = eventAnalysisError;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        /// <summary>
        /// Passes the code through unchanged, so handlers must know what each value means.
        /// </summary>
        public void SendAnalysisError(int code)
        {
            if (eventAnalysisError != null)
            {
                eventAnalysisError(this, code);
            }
        }

        /// <summary>
        /// The uninit and finish events take only the sender, so subscribers learn that the state
        /// changed but receive no data.
        /// </summary>
        public event AnalysisUninitEventHandler eventAnalysisUninit;
        protected void raise_eventAnalysisUninit(object value0)
        {
            AnalysisUninitEventHandler eh = eventAnalysisUninit;
            if (eh != null)
            {
                eh(value0);
            }
        }
        public void SendAnalysisUninit()
        {
            if (eventAnalysisUninit != null)
            {
                eventAnalysisUninit(this);
            }
        }
        public event AnalysisFinishEventHandler eventAnalysisFinish;
        protected void raise_eventAnalysisFinish(object value0)
        {
            AnalysisFinishEventHandler eh = eventAnalysisFinish;
            if (eh != null)
            {
                eh(value0);
            }
        }
        public void SendAnalysisFinish()
        {
            if (eventAnalysisFinish != null)
            {
                eventAnalysisFinish(this);                
            }
        }

        /// <summary>
        /// Carries two integers, flag and type, whose meaning is left to the handlers.
        /// </summary>
        public event AnalysisUndoneEventHandler eventAnalysisUndone;
        protected void raise_eventAnalysisUndone(object value0, int value1, int value2)
        {
            AnalysisUndoneEventHandler eh = eventAnalysisUndone;
            if (eh != null)
            {
                eh(value0, value1, value2);
            }
        }
        /// <summary>
        /// The order of arguments is flag then type, matching the raise_ helper, so handlers
        /// receive them in that order.
        /// </summary>
        public void SendAnalysisUndone(int flag, int type)
        {
            if (eventAnalysisUndone != null)
            {
                eventAnalysisUndone(this, flag, type);
            }
        }

        /// <summary>
        /// Takes a general Enum rather than one enum type, so handlers must check the runtime enum
        /// type before switching on its value.
        /// </summary>
        public event AnalysisOneTypeFinishEventHandler eventAnalysisOneTypeFinish;
        protected void raise_eventAnalysisOneTypeFinish(object value0, Enum value1)
        {
            AnalysisOneTypeFinishEventHandler eh = eventAnalysisOneTypeFinish;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        /// <summary>
        /// Any enum value is accepted. The completed data type arrives boxed as System.Enum.
        /// </summary>
        public void SendAnalysisOneTypeFinish(Enum dataType)
        {
            if (eventAnalysisOneTypeFinish != null)
            {
                eventAnalysisOneTypeFinish(this, dataType);
            }
        }
        /// <summary>
        /// The photo, video and music events all carry List&lt;StructPhotoData&gt; plus a
        /// last-batch flag. This lets results arrive in several batches, and subscribers should
        /// treat the batch with the flag set as the final one.
        /// </summary>
        public event AnalysisPhotoEventHandler eventAnalysisPhoto;
        protected void raise_eventAnalysisPhoto(object value0, List<StructPhotoData> value1, [MarshalAs(UnmanagedType.U1)] bool value2)
        {
            AnalysisPhotoEventHandler eh = eventAnalysisPhoto;
            if (eh != null)
            {
                eh(value0, value1, value2);
            }
        }
        /// <summary>
        /// The list reference is handed to every handler as is. A handler that changes it changes
        /// what later handlers receive.
        /// </summary>
        public void SendAnalysisPhoto(List<StructPhotoData> data, [MarshalAs(UnmanagedType.U1)] bool IsLast)
        {
            if (eventAnalysisPhoto != null)
            {
                eventAnalysisPhoto(this, data, IsLast);
            }
        }

        /// <summary>
        /// Same payload as photos: a StructPhotoData batch and a bool marking the final batch.
        /// </summary>
        public event AnalysisVideosEventHandler eventAnalysisVideos;
        protected void raise_eventAnalysisVideos(object value0, List<StructPhotoData> value1, [MarshalAs(UnmanagedType.U1)] bool value2)
        {
            AnalysisVideosEventHandler eh = eventAnalysisVideos;
            if (eh != null)
            {
                eh(value0, value1, value2);
            }
        }
        public void SendAnalysisVideos(List<StructPhotoData> data, [MarshalAs(UnmanagedType.U1)] bool IsLast)
        {
            if (eventAnalysisVideos != null)
            {
                eventAnalysisVideos(this, data, IsLast);
            }
        }

        /// <summary>
        /// Music also reuses StructPhotoData, so all three media events share one record layout.
        /// </summary>
        public event AnalysisMusicEventHandler eventAnalysisMusic;
        protected void raise_eventAnalysisMusic(object value0, List<StructPhotoData> value1, [MarshalAs(UnmanagedType.U1)] bool value2)
        {
            AnalysisMusicEventHandler eh = eventAnalysisMusic;
            if (eh != null)
            {
                eh(value0, value1, value2);
            }
        }
        public void SendAnalysisMusic(List<StructPhotoData> data, [MarshalAs(UnmanagedType.U1)] bool IsLast)
        {
            if (eventAnalysisMusic != null)
            {
                eventAnalysisMusic(this, data, IsLast);
            }
        }

        /// <summary>
        /// This event has a raise_ helper but no public Send method in this class, so only this
        /// class or a subclass can raise it.
        /// </summary>
        public event AnalysisMediaEventHandler eventAnalysisMedia;
        protected void raise_eventAnalysisMedia(object value0, StructMediaData value1, Enum value2)
        {
            AnalysisMediaEventHandler eh = eventAnalysisMedia;
            if (eh != null)
            {
                eh(value0, value1, value2);
            }
        }
        /// <summary>
        /// Call records arrive one StructCallData per raise, not in batches.
        /// </summary>
        public event AnalysisCallEventHandler eventAnalysisCall;
        protected void raise_eventAnalysisCall(object value0, StructCallData value1)
        {
            AnalysisCallEventHandler eh = eventAnalysisCall;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisCall(StructCallData data)
        {
            if (eventAnalysisCall != null)
            {
                eventAnalysisCall(this, data);
            }
        }

        /// <summary>
        /// Bookmark and history records use separate structs and separate events.
        /// </summary>
        public event AnalysisSafariBookmarkEventHandler eventAnalysisSafariBookmark;
        protected void raise_eventAnalysisSafariBookmark(object value0, StructSafariBookmarkData value1)
        {
            AnalysisSafariBookmarkEventHandler eh = eventAnalysisSafariBookmark;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisSafariBookmark(StructSafariBookmarkData data)
        {
            if (eventAnalysisSafariBookmark != null)
            {
                eventAnalysisSafariBookmark(this, data);
            }
        }



        /// <summary>
        /// StructContactData is also the payload of eventAnalysisMessenger, so one contact layout
        /// serves both.
        /// </summary>
        public event AnalysisContactEventHandler eventAnalysisContact;
        protected void raise_eventAnalysisContact(object value0, StructContactData value1)
        {
            AnalysisContactEventHandler eh = eventAnalysisContact;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisContact(StructContactData data)
        {
            if (eventAnalysisContact != null)
            {
                eventAnalysisContact(this, data);
            }
        }
        /// <summary>
        /// One StructCalculatorData per raise, passed as is to subscribers.
        /// </summary>
        public event AnalysisCalculatorEventHandler eventAnalysisCalculator;
        protected void raise_eventAnalysisCalculator(object value0, StructCalculatorData value1)
        {
            AnalysisCalculatorEventHandler eh = eventAnalysisCalculator;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisCalculator(StructCalculatorData data)
        {
            if (eventAnalysisCalculator != null)
            {
                eventAnalysisCalculator(this, data);
            }
        }

        /// <summary>
        /// Each SMS record is raised on its own.
        /// </summary>
        public event AnalysisSMSEventHandler eventAnalysisSMS;
        protected void raise_eventAnalysisSMS(object value0, StructSMSData value1)
        {
            AnalysisSMSEventHandler eh = eventAnalysisSMS;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisSMS(StructSMSData data)
        {
            if (eventAnalysisSMS != null)
            {
                eventAnalysisSMS(this, data);
            }
        }

        /// <summary>
        /// Three events share AnalysisNoteEventHandler and StructNoteData. SendAnalysisNote decides
        /// which of the two specialised ones also fire.
        /// </summary>
        public event AnalysisNoteEventHandler eventAnalysisNote;
        protected void raise_eventAnalysisNote(object value0, StructNoteData value1)
        {
            AnalysisNoteEventHandler eh = eventAnalysisNote;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        /// <summary>
        /// Raised only from SendAnalysisNote when app_type is 1.
        /// </summary>
        public event AnalysisNoteEventHandler eventAnalysisCalculatorMathNotes;
        protected void raise_eventAnalysisCalculatorMathNotes(object value0, StructNoteData value1)
        {
            AnalysisNoteEventHandler eh = eventAnalysisCalculatorMathNotes;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        /// <summary>
        /// Raised only from SendAnalysisNote when app_type is 2.
        /// </summary>
        public event AnalysisNoteEventHandler eventAnalysisCallRecording;
        protected void raise_eventAnalysisCallRecording(object value0, StructNoteData value1)
        {
            AnalysisNoteEventHandler eh = eventAnalysisCallRecording;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        /// <summary>
        /// eventAnalysisNote fires for every note, then at most one of the others. For example,
        /// app_type 1 reaches both note and math-notes handlers, app_type 2 reaches note and
        /// call-recording handlers, and app_type 0 or 5 reaches only note handlers.
        /// </summary>
        public void SendAnalysisNote(StructNoteData data)
        {
            if (eventAnalysisNote != null)
            {
                eventAnalysisNote(this, data);
            }
            // The two checks are exclusive, so no note reaches both specialised events.
            if (data.app_type == 1)
            {
                if (eventAnalysisCalculatorMathNotes != null)
                {
                    eventAnalysisCalculatorMathNotes(this, data);
                }
            }
            else if (data.app_type == 2)
            {
                if (eventAnalysisCallRecording != null)
                {
                    eventAnalysisCallRecording(this, data);
                }
            }
        }

        /// <summary>
        /// Calendar and reminder records each have their own struct and event.
        /// </summary>
        public event AnalysisCalendarEventHandler eventAnalysisCalendar;
        protected void raise_eventAnalysisCalendar(object value0, StructCalendarData value1)
        {
            AnalysisCalendarEventHandler eh = eventAnalysisCalendar;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisCalendar(StructCalendarData data)
        {
            if (eventAnalysisCalendar != null)
            {
                eventAnalysisCalendar(this, data);
            }
        }

        public event AnalysisReminderEventHandler eventAnalysisReminder;
        protected void raise_eventAnalysisReminder(object value0, StructReminderData value1)
        {
            AnalysisReminderEventHandler eh = eventAnalysisReminder;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisReminder(StructReminderData data)
        {
            if (eventAnalysisReminder != null)
            {
                eventAnalysisReminder(this, data);
            }
        }

        public event AnalysisSafariHistoryEventHandler eventAnalysisSafariHistory;
        protected void raise_eventAnalysisSafariHistory(object value0, StructSafariHistoryData value1)
        {
            AnalysisSafariHistoryEventHandler eh = eventAnalysisSafariHistory;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisSafariHistory(StructSafariHistoryData data)
        {
            if (eventAnalysisSafariHistory != null)
            {
                eventAnalysisSafariHistory(this, data);
            }
        }

        /// <summary>
        /// WeChat, Line, Instagram and Kik all send StructWechatData. Handlers must know which
        /// event they are attached to, because the payload type alone does not tell the apps apart.
        /// </summary>
        public event AnalysisWechatEventHandler eventAnalysisWechat;
        protected void raise_eventAnalysisWechat(object value0, StructWechatData value1)
        {
            AnalysisWechatEventHandler eh = eventAnalysisWechat;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisWechat(StructWechatData data)
        {
            if (eventAnalysisWechat != null)
            {
                eventAnalysisWechat(this, data);
            }
        }

        /// <summary>
        /// Voice-memo records are raised one at a time. listVoiceMemoId, on the other hand, is only
        /// created empty by the constructor.
        /// </summary>
        public event AnalysisVoiceMemoEventHandler eventAnalysisVoiceMemo;
        protected void raise_eventAnalysisVoiceMemo(object value0, StructVoiceMemoData value1)
        {
            AnalysisVoiceMemoEventHandler eh = eventAnalysisVoiceMemo;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisVoiceMemo(StructVoiceMemoData data)
        {
            if (eventAnalysisVoiceMemo != null)
            {
                eventAnalysisVoiceMemo(this, data);
            }
        }
        /// <summary>
        /// The Messenger payload is StructContactData, not a message struct, so the same handlers
        /// used for contacts can read it.
        /// </summary>
        public event AnalysisMessengerEventHandler eventAnalysisMessenger;
        protected void raise_eventAnalysisMessenger(object value0, StructContactData value1)
        {
            AnalysisMessengerEventHandler eh = eventAnalysisMessenger;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisMessenger(StructContactData data)
        {
            if (eventAnalysisMessenger != null)
            {
                eventAnalysisMessenger(this, data);
            }
        }

        /// <summary>
        /// Viber calls use their own struct, while Viber messages reuse StructWechatSession.
        /// </summary>
        public event AnalysisViberCallEventHandler eventAnalysisViberCall;
        protected void raise_eventAnalysisViberCall(object value0, StructViberCallData value1)
        {
            AnalysisViberCallEventHandler eh = eventAnalysisViberCall;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisViberCall(StructViberCallData data)
        {
            if (eventAnalysisViberCall != null)
            {
                eventAnalysisViberCall(this, data);
            }
        }

        /// <summary>
        /// Shares StructWechatSession with WhatsApp and KakaoTalk.
        /// </summary>
        public event AnalysisViberMsgEventHandler eventAnalysisViberMsg;
        protected void raise_eventAnalysisViberMsg(object value0, StructWechatSession value1)
        {
            AnalysisViberMsgEventHandler eh = eventAnalysisViberMsg;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisViberMsg(StructWechatSession data)
        {
            if (eventAnalysisViberMsg != null)
            {
                eventAnalysisViberMsg(this, data);
            }
        }

        /// <summary>
        /// Voicemail records are raised individually as StructVoiceMailData.
        /// </summary>
        public event AnalysisVoiceMailEventHandler eventAnalysisVoiceMail;
        protected void raise_eventAnalysisVoiceMail(object value0, StructVoiceMailData value1)
        {
            AnalysisVoiceMailEventHandler eh = eventAnalysisVoiceMail;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisVoiceMail(StructVoiceMailData data)
        {
            if (eventAnalysisVoiceMail != null)
            {
                eventAnalysisVoiceMail(this, data);
            }
        }

        /// <summary>
        /// WhatsApp data is delivered as StructWechatSession.
        /// </summary>
        public event AnalysisWhatsappEventHandler eventAnalysisWhatsapp;
        protected void raise_eventAnalysisWhatsapp(object value0, StructWechatSession value1)
        {
            AnalysisWhatsappEventHandler eh = eventAnalysisWhatsapp;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisWhatsapp(StructWechatSession data)
        {
            if (eventAnalysisWhatsapp != null)
            {
                eventAnalysisWhatsapp(this, data);
            }
        }

        /// <summary>
        /// Line, like WeChat, carries StructWechatData.
        /// </summary>
        public event AnalysisLineEventHandler eventAnalysisLine;
        protected void raise_eventAnalysisLine(object value0, StructWechatData value1)
        {
            AnalysisLineEventHandler eh = eventAnalysisLine;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisLine(StructWechatData data)
        {
            if (eventAnalysisLine != null)
            {
                eventAnalysisLine(this, data);
            }
        }

        /// <summary>
        /// Instagram also reuses StructWechatData.
        /// </summary>
        public event AnalysisInstagramEventHandler eventAnalysisInstagram;
        protected void raise_eventAnalysisInstagram(object value0, StructWechatData value1)
        {
            AnalysisInstagramEventHandler eh = eventAnalysisInstagram;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisInstagram(StructWechatData data)
        {
            if (eventAnalysisInstagram != null)
            {
                eventAnalysisInstagram(this, data);
            }
        }

        /// <summary>
        /// KakaoTalk uses the session struct, like WhatsApp and Viber messages.
        /// </summary>
        public event AnalysisKakaoTalkEventHandler eventAnalysisKakaoTalk;
        protected void raise_eventAnalysisKakaoTalk(object value0, StructWechatSession value1)
        {
            AnalysisKakaoTalkEventHandler eh = eventAnalysisKakaoTalk;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisKakaoTalk(StructWechatSession data)
        {
            if (eventAnalysisKakaoTalk != null)
            {
                eventAnalysisKakaoTalk(this, data);
            }
        }
        /// <summary>
        /// Kik uses StructWechatData, the same as WeChat, Line and Instagram.
        /// </summary>
        public event AnalysisKikEventHandler eventAnalysisKik;
        protected void raise_eventAnalysisKik(object value0, StructWechatData value1)
        {
            AnalysisKikEventHandler eh = eventAnalysisKik;
            if (eh != null)
            {
                eh(value0, value1);
            }
        }
        public void SendAnalysisKik(StructWechatData data)
        {
            if (eventAnalysisKik != null)
            {
                eventAnalysisKik(this, data);
            }
        }

        /// <summary>
        /// The only event whose handler returns a value. With several subscribers, a multicast
        /// delegate returns the last handler's string and drops the others.
        /// </summary>
        public event DownloadMediaEventHandler eventDownloadMedia;
        /// <summary>
        /// Returns null when no handler is attached, so callers must be ready for null.
        /// </summary>
        protected String raise_eventDownloadMedia(object value0, DownloadMedia value1)
        {
            DownloadMediaEventHandler eh = eventDownloadMedia;
            if (eh != null)
            {
                return eh(value0, value1);
            }
            return null;
        }
        /// <summary>
        /// Builds a DownloadMedia with Type and Url only, leaving Path at its default. For example,
        /// SendDownloadMedia(t, u) yields a request whose Path is unset, and the handler's string,
        /// or null, is returned.
        /// </summary>
        public String SendDownloadMedia(EnumScanType type, String url)
        {
            DownloadMedia data = new DownloadMedia();
            data.Type = type;
            data.Url = url;

            if (eventDownloadMedia != null)
            {
                return eventDownloadMedia(this, data);
            }

            return null;
        }
        /// <summary>
        /// Same as the two-argument overload but also fills Path, so the handler receives the
        /// caller's chosen path.
        /// </summary>
        public String SendDownloadMedia(EnumScanType type, String url, String path)
        {
            DownloadMedia data = new DownloadMedia();
            data.Type = type;
            data.Url = url;
            data.Path = path;

            if (eventDownloadMedia != null)
            {
                return eventDownloadMedia(this, data);
            }

            return null;
        }

        /// <summary>
        /// Passes two plain strings, video first and image second, with no payload struct.
        /// </summary>
        public event VideoImageEventHandler eventVideoImage;
        protected void raise_eventVideoImage(object value0, string value1, string value2)
        {
            VideoImageEventHandler eh = eventVideoImage;
            if (eh != null)
            {
                eh(value0, value1, value2);
            }
        }
        /// <summary>
        /// Arguments keep the video-then-image order, so handlers must read them in that order.
        /// </summary>
        public void SendVideoImage(string video, string image)
        {
            if (eventVideoImage != null)
            {
                eventVideoImage(this, video, image);
            }
        }
    }
}
