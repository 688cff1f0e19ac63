/*
 * Polls the received signal strength of a repeater's two slots through the ADK RCP service, then
 * shows and logs each reading. ADK_Initialized registers the system and RCP event handlers and
 * creates the poll timer. System channel-changed reports add and remove entries in _channelList,
 * _callSlot and _channelIdSlot. The Start button sets _isUpdateData and runs the timer, and each
 * tick sends status requests for the first two channels, recording each request ID against its
 * slot. Replies that arrive while broadcast events have marked that channel as in a call become
 * history rows in the grid, signal-bar updates and lines in a daily CSV file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ADKCoreEngine_CLR;
using System.Timers;


namespace RSSI_Repeater
{
    public partial class MainWindow : Window
    {
        #region Fields
        /// <summary>
        /// Per-channel connection data copied from a channel-changed report. Being a struct,
        /// entries in _channelList are copies, so changing one means replacing the element.
        /// </summary>
        private struct Channel
        {
            public uint channelID { get; set; }
            public uint ip { get; set; }
            public uint deviceID { get; set; }
            public byte slotID { get; set; }
            public ChannelType channelType { get; set; }
        }
        /// <summary>
        /// Display text for the SLEEP broadcast status. RCPChannelStatusHandle compares against it
        /// so that only the first history row after a call end carries it.
        /// </summary>
        private static string CALL_END = "Call End";
        private ADKFramework _adk = new ADKFramework();
        private static String _fileName = "";
        private string _callStatus = "";
        /// <summary>
        /// Channels in connect order. The poll uses only indexes 0 and 1, so the first two
        /// connected channels are the ones measured.
        /// </summary>
        private ObservableCollection<Channel> _channelList = new ObservableCollection<Channel>();
        /// <summary>
        /// Maps each status request ID to the slot ID text of the channel it was sent to. Replies
        /// are routed through it to the slot "1" display or to the other display.
        /// </summary>
        private ConcurrentDictionary<int, string> _requestIDMap = new ConcurrentDictionary<int, string>();
        /// <summary>
        /// Call state per channel ID: whether a call is in progress and the caller ID recorded from
        /// the broadcast report.
        /// </summary>
        private Dictionary<uint, ChannelInfo> _callSlot = new Dictionary<uint, ChannelInfo>();
        /// <summary>
        /// Channel ID to slot ID. It is read only by the console log line in EventHandler_RCP.
        /// </summary>
        private Dictionary<uint, int> _channelIdSlot = new Dictionary<uint, int>();
        /// <summary>
        /// Rows bound to the history grid, kept to at most 100 by RCPChannelStatusHandle.
        /// </summary>
        private ObservableCollection<HistoryData> _historySource = new ObservableCollection<HistoryData>();
        /// <summary>
        /// Background of the button while it reads Start; the next brush is used while it reads
        /// Stop.
        /// </summary>
        private SolidColorBrush _startColorBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xA5, 0xC0, 0xEE));
        private SolidColorBrush _stopColorBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xC1, 0x6F, 0x6F));

        /// <summary>
        /// Set after a failed save so that the error box appears only once per run of failures.
        /// </summary>
        private bool _isSaveError = false;
        /// <summary>
        /// Running row number for history and CSV rows. Clearing the grid does not reset it.
        /// </summary>
        private int _index = 0;
        /// <summary>
        /// Low 24 bits of the last non-zero broadcast sender ID.
        /// </summary>
        private int _callId = 0;

        private SettingWindow _settingWindow;
        /// <summary>
        /// Poll timer. Its Elapsed handler runs on a thread-pool thread, which is why UI changes in
        /// the handlers go through Dispatcher.Invoke.
        /// </summary>
        public static Timer UserSettingTimer;
        /// <summary>
        /// True while the user has polling started. The RCP handler drops every event while it is
        /// false, and a newly connected channel restarts the timer only if it is true.
        /// </summary>
        private bool _isUpdateData = false;

        /// <summary>
        /// Read from configuration when the type is initialised. Empty means the default Data
        /// folder under the application base is used.
        /// </summary>
        public static String FileName = CommonTools.GetConfigValue("HistoryData_Path");
        /// <summary>
        /// Full path of the current day's CSV file, rebuilt before every save.
        /// </summary>
        public static String FileDateName = "";
        /// <summary>
        /// Poll period in milliseconds. It is replaced in ADK_Initialized by the configured seconds
        /// times 1000, so a value of "3" gives 3000.
        /// </summary>
        public static int RSSIInterval = 2000;

        private VersionWindow versionWindow;
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            // Sets the CSV file-name prefix before any reading can be saved.
            ChangeSaveFileName();
        }

        // 初始化ADK
        public void ADK_Initialized(object sender, EventArgs e)
        {
            try
            {
                // Int32.Parse throws on a missing or non-numeric value, and that lands in the
                // catch below.
                RSSIInterval = Int32.Parse(CommonTools.GetConfigValue("RSSI_Interval")) * 1000;
            }catch
            {
                MessageBox.Show("Read configuration error!", "Error");    //.net专用弹出信息框
                this.Close();
            }
            
            try
            {
                _adk.Initialize();
                // RCP responses and scan timers are both given a 15000 ms timeout before this
                // window's handler is registered for RCP events.
                ServiceBase service = _adk.GetService(ServiceType.ADK_SERVICE_TYPE_RCP);
                if (service != null)
                {
                    service.Register(EventHandler_RCP);
                    service.SetTimeOut(15000, TimeoutType.ADK_TIMEOUT_RESPONSE);
                    service.SetTimeOut(15000, TimeoutType.ADK_TIMEOUT_SCAN_TIMER);
                }

                // The SYS service delivers the channel connect and disconnect reports. Errors
                // while registering for it are swallowed, so initialisation continues without
                // them.
                service = _adk.GetService(ServiceType.ADK_SERVICE_TYPE_SYS);
                if (service != null)
                {
                    try
                    {
                        service.Register(EventHandler_SYS);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                dataGridHistoryData.ItemsSource = _historySource;
                // Created here but not started. It starts from the Start button, or on a channel
                // connect while polling is on.
                UserSettingTimer = new System.Timers.Timer(RSSIInterval);
                UserSettingTimer.Elapsed += TimerUserSetting_Elapsed;
            }catch
            {
                MessageBox.Show("ADK Initial error!", "Error");    //.net专用弹出信息框
                this.Close();
            }
        }

        // 发送查询
        private void TimerUserSetting_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Both slots are polled only once two channels are known. With fewer, the status
                // line reports a disconnected device.
                if(_channelList.Count > 1)
                {
                    ChannelStatusCheckRequest rlr = new ChannelStatusCheckRequest();
                    rlr._valueType = StatusValueType.ADK_RCP_STATUS_VALUE_ABSOLUTE;
                    rlr._target = ChannelStatusTarget.ADK_RCP_CHANNEL_STATUS_RSSI_INLPC;

                    // One request object is shared by both sends. Each call returns its own
                    // request ID, which is how the reply is matched to a slot later.
                    int requestID1 = _adk.GetService(ServiceType.ADK_SERVICE_TYPE_RCP).SendCommand(rlr, OptionCode.ADK_CMD_RCP_GET_STATUS_HOST, _channelList[0].channelID);
                    int requestID2 = _adk.GetService(ServiceType.ADK_SERVICE_TYPE_RCP).SendCommand(rlr, OptionCode.ADK_CMD_RCP_GET_STATUS_HOST, _channelList[1].channelID);

                    // If the service hands back an ID that is already mapped, the method returns
                    // before adding either ID. The map is never pruned, so it grows by two entries
                    // per poll.
                    if (_requestIDMap.ContainsKey(requestID1))
                    {
                        return;
                    }
                    if (_requestIDMap.ContainsKey(requestID2))
                    {
                        return;
                    }
                    // The slot ID is stored as text, and FillRSSILevel and the slot-visibility
                    // checks compare it with "1".
                    _requestIDMap.TryAdd(requestID1, _channelList[0].slotID.ToString());
                    _requestIDMap.TryAdd(requestID2, _channelList[1].slotID.ToString());
                }
                else
                {
                    // The timer thread cannot touch WPF controls, so the text change is marshalled
                    // to the UI thread.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,new Action(delegate {
                        TBlockConnection.Text = "Device disconnected!";
                    }));     
                }
            }
            catch{}
        }

        // 系统事件处理
        private void EventHandler_SYS(EventBase e)
        {
            try
            {
                // Only ServiceEvent payloads holding a ChannelChangedReport are handled. Anything
                // else is ignored.
                ServiceEvent se = e as ServiceEvent;
                if (se == null)
                {
                    return;
                }
                ChannelChangedReport report = se._eventData as ChannelChangedReport;
                if (report == null)
                {
                    return;
                }
                // On delete, the channel is removed from all three collections and the whole
                // display is reset. The timer is also stopped, but the Start/Stop button text and
                // _isUpdateData are left as they were, so polling goes on when a channel connects.
                if (report._isDelete)
                {
                    // The loop keeps running after a removal, so the element shifted into index i
                    // is skipped for this pass.
                    for (int i=0; i< _channelList.Count;i++)
                    {
                        if (report._channelID == _channelList[i].channelID)
                        {
                            _channelList.RemoveAt(i);
                            _callSlot.Remove(report._channelID);
                            _channelIdSlot.Remove(report._channelID);
                            Console.WriteLine("连接断开........");
                            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                            {
                                TBlockConnection.Text = " Repeater disconnected!";
                                TblockID.Text = "";
                                TblockIP.Text = "";
                                TBlockValue1.Text = "";
                                FillRSSILevel(0, "1");
                                TBlockValue2.Text = "";
                                FillRSSILevel(0, "2");
                                TBlockNon1.Visibility = Visibility.Visible;
                                TBlockNon2.Visibility = Visibility.Visible;
                                UserSettingTimer.Stop();
                            }));
                        }
                    }
                }
                else
                {
                    // Channel IDs must be unique here, because the Dictionary.Add calls below
                    // throw on a repeat and the outer catch then drops the rest of the connect
                    // handling.
                    Channel channel = new Channel();
                    channel.channelID = report._channelID;
                    channel.deviceID = report._deviceID;
                    channel.ip = report._channelIP;
                    channel.slotID = report._soltID;
                    channel.channelType = report._channelType;
                    _channelList.Add(channel);
                    ChannelInfo info = new ChannelInfo(channel.channelID, channel.deviceID, false);
                    _callSlot.Add(channel.channelID, info);
                    _channelIdSlot.Add(channel.channelID, channel.slotID);
                    Console.WriteLine("开始连接,Slot " + channel.slotID + " 已连接.");
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        TBlockConnection.Text = "Repeater:  " + channel.deviceID + "  is connected!";
                        TblockID.Text = channel.deviceID.ToString();
                        TblockIP.Text = numberToIp(channel.ip);
                        // Runs on the UI thread together with the label updates, and only after
                        // the channel is in all three collections.
                        _adk.SetHeardBeatInterval(channel.channelID, 0);
                        // Resumes polling after a reconnect only if the user had started it. The
                        // disconnect path stops the timer but leaves _isUpdateData set.
                        if (_isUpdateData)
                        {
                            UserSettingTimer.Start();
                        }
                    }));
                }
            }
            catch (Exception ex){}
        }

        private string numberToIp(uint intIp)
        {
            byte[] bytes = System.BitConverter.GetBytes(intIp);
            string ip_addr = string.Format("{0}.{1}.{2}.{3}", bytes[3], bytes[2], bytes[1], bytes[0]);
            return ip_addr;
        }

        // RCP事件处理
        private void EventHandler_RCP(EventBase e)
        {
            try
            {
                // While polling is stopped, both status replies and call broadcasts are ignored,
                // so call state is not tracked either.
                if (!_isUpdateData)
                {
                    return;
                }

                ServiceEvent se = e as ServiceEvent;
                if (se == null || se._eventData == null)
                {
                    return;
                }

                switch (se._opcode)
                {
                    // Status replies are handed on with the request and channel IDs that
                    // RCPChannelStatusHandle needs to find the slot and the call state.
                    case OptionCode.ADK_CMD_RCP_GET_STATUS_REPLY_HOST: //0x80e7
                        ChannelStateCheckAnswer repeaterinfo = se._eventData as ChannelStateCheckAnswer;
                        if (repeaterinfo != null)
                        {
                            RCPChannelStatusHandle(repeaterinfo, se._requestID, se._channelID);
                        }
                        break;

                    case OptionCode.ADK_CMD_RCP_BROADCAST_RPT_STATUS_HOST: //0xB845
                        BroadcaseRepeaterStateReport broadcase = se._eventData as BroadcaseRepeaterStateReport;
                        if (broadcase == null)
                        {
                            return;
                        }
                        // The enum name minus its prefix is turned into display text. Statuses not
                        // listed in CallStatusType give "", which overwrites any earlier status.
                        _callStatus = CallStatusType(broadcase._status.ToString().Replace("ADK_RCP_BROADCAST_STATUS_", ""));
                        // A zero sender ID ends handling here, after the status text is updated
                        // but before any call-state change.
                        if (broadcase._senderID == 0) return;
                        // Keeps the low 24 bits, so a sender of 0x01000064 gives 100.
                        _callId = (int)broadcase._senderID & 0xffffff;
                        // An unknown channel ID throws KeyNotFoundException here, and the catch
                        // below ends handling of this event.
                        Console.WriteLine("Slot:" + _channelIdSlot[se._channelID] + "   CallStatus:   " + broadcase._status.ToString());

                        // CALLOVER marks the channel as in a call with the caller ID and polls at
                        // once, so replies for this call are recorded.
                        if (broadcase._status == BroadcaseRepeaterStateReport.Status.ADK_RCP_BROADCAST_STATUS_CALLOVER)
                        {
                            ChannelInfo callChannel = _callSlot[se._channelID];
                            callChannel.isCalling = true;
                            callChannel.deviceID = (uint)_callId;
                            // Runs the poll on the ADK event thread, so it can overlap a
                            // timer-thread poll; _requestIDMap is concurrent for that.
                            TimerUserSetting_Elapsed(null, null);
                        }
                        if (broadcase._status == BroadcaseRepeaterStateReport.Status.ADK_RCP_BROADCAST_STATUS_CALLON)
                        {
                            TimerUserSetting_Elapsed(null, null);
                        }
                        // Back to idle clears the call flag, so later status replies for this
                        // channel are discarded in RCPChannelStatusHandle.
                        if (broadcase._status == BroadcaseRepeaterStateReport.Status.ADK_RCP_BROADCAST_STATUS_BACKTOIDLE)
                        {
                            ChannelInfo callChannel = _callSlot[se._channelID];
                            callChannel.isCalling = false;
                            callChannel.deviceID = 0;
                        }
                        
                        break;
                }
            }
            catch(Exception ea){}
        }

        /// <summary>
        /// Maps the ADK status enum name, less its ADK_RCP_BROADCAST_STATUS_ prefix, to display
        /// text. Any name not listed here shows as an empty status.
        /// </summary>
        private string CallStatusType(string status)
        {
            switch (status)
            {
                case "LOCAL_REPEATING":                 
                    return "Call RX Establish";                
                case "LOCAL_HANG_TIME":
                case "CHANNEL_HANG_TIME":
                     return "Call Hang";
                case "SLEEP":
                    return CALL_END;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Process channel state check answer
        /// </summary>
        /// <param name="csca">the answer</param>
        /// <param name="requestId">the request id</param>
        /// <param name="channelId">the channel id</param>
        private void RCPChannelStatusHandle(ChannelStateCheckAnswer csca, int requestId, uint channelId)
        {
            // Readings are kept only for a channel currently in a call and for a request ID this
            // window sent. Each kept reading fills a history row, the slot's value text, the
            // signal bars and a CSV line.
            try
            {
                //当前返回信息对应的时候
                if ((csca == null) || !_callSlot[channelId].isCalling)
                {
                    return;
                }
                //根据请求返回的请求ID获取slot ID找到对应的slot
                if (!_requestIDMap.ContainsKey(requestId))
                {
                    return;
                }
                HistoryData hisData = new HistoryData();
                // A zero caller ID is shown as an empty Sender ID.
                hisData.SenderID = _callSlot[channelId].deviceID == 0 ? "" : _callSlot[channelId].deviceID.ToString();
                // The reply value is parsed as an unsigned number and then cast to int, so the
                // signed dBm value comes from the cast.
                hisData.dBmValue = (int)UInt32.Parse(csca._resultList[0].value.ToString());

                // Below -125 dBm counts as no signal: level -1 makes FillRSSILevel show the
                // no-signal text and clear the value, and no row or CSV line is written.
                if (hisData.dBmValue < -125)
                {
                    hisData.Level = -1;
                    this.Dispatcher.Invoke(DispatcherPriority.Normal,new Action(delegate{
                        FillRSSILevel(hisData.Level, _requestIDMap[requestId]);                        
                    }));
                    return;
                }
                // A usable reading hides the no-signal text for its slot, where slot "1" is the
                // first display and any other slot the second.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate{
                    if (_requestIDMap[requestId] == "1")
                    {
                        TBlockNon1.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        TBlockNon2.Visibility = Visibility.Hidden;
                    }                        
                }));
                // The counter is shared by both slots, so rows from both slots are numbered in one
                // sequence.
                _index++;
                hisData.Index = _index;
                hisData.DateTime = DateTime.Now.ToString();
                hisData.CallStatus = _callStatus;
                hisData.Slot = "Slot" + _requestIDMap[requestId];

                // A call-end status is written into this one row and then cleared, so later rows
                // don't repeat it.
                if(_callStatus == CALL_END)
                {
                    _callStatus = "";
                }

                // The ranges cover every int from -125 up with no gaps: -125..-106 is 0, -105..-99
                // is 1, -98..-92 is 2, -91..-84 is 3, and -83 or more is 4. For example, -95 gives
                // level 2.
                if (hisData.dBmValue >= -125 && hisData.dBmValue <= -106)
                {
                    hisData.Level = 0;
                }
                if (hisData.dBmValue >= -105 && hisData.dBmValue <= -99)
                {
                    hisData.Level = 1;
                }
                if(hisData.dBmValue >= -98 && hisData.dBmValue <= -92)
                {
                    hisData.Level = 2;
                }
                if (hisData.dBmValue >= -91 && hisData.dBmValue <= -84)
                {
                    hisData.Level = 3;
                }
                if (hisData.dBmValue >= -83)
                {
                    hisData.Level = 4;
                }
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {                    
                    // Removing the oldest row before adding keeps the grid at 100 rows at most.
                    if (_historySource.Count >= 100)
                    {
                        _historySource.RemoveAt(0);
                    }
                    _historySource.Add(hisData);
                    DataGridScrollToEnd();
                    // The fixed-width format gives positions 0-3 for the year, 4-5 for the month,
                    // 6-7 for the day, 8-9 for the hour and 10-11 for the minute, which the
                    // Substring calls below read.
                    String dateTimeString = DateTime.Now.ToString("yyyyMMddHHmmss");
                    TBlockYear.Text = dateTimeString.Substring(0, 4);
                    TBlockMonth.Text = dateTimeString.Substring(4, 2);
                    TBlockDay.Text = dateTimeString.Substring(6, 2);
                    TBlockHour.Text = dateTimeString.Substring(8, 2);
                    TBlockMin.Text = dateTimeString.Substring(10, 2);
                    if (_requestIDMap[requestId] == "1")
                    {
                        TBlockValue1.Text = "" + hisData.dBmValue;
                    }
                    else
                    {
                        TBlockValue2.Text = "" + hisData.dBmValue;
                    }
                    //保存.csv历史记录文件
                    SaveHistoryData(hisData.Index + "," + hisData.SenderID + "," + hisData.DateTime + "," + hisData.Level + "," + hisData.dBmValue + "," + hisData.Slot + "," + hisData.CallStatus);
                    // Signal bars are updated last, on the UI thread, in the same invoke as the
                    // row and the CSV line.
                    FillRSSILevel(hisData.Level, _requestIDMap[requestId]);                     
                }));
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1);
            }
        }

        /// <summary>
        /// Resets all four bars of the chosen slot to the unlit style, then lights the first
        /// `level` bars. Level 0 lights none, and any level outside 0 to 4 shows the no-signal text
        /// and clears that slot's value. A slot of "1" selects the first set of bars, and any other
        /// value selects the second.
        /// </summary>
        private void FillRSSILevel(int level, String slot)
        {
            if (slot == "1")
            {
                RctA1.Style = (Style)this.Resources["SingnalType"];
                RctB1.Style = (Style)this.Resources["SingnalType"];
                RctC1.Style = (Style)this.Resources["SingnalType"];
                RctD1.Style = (Style)this.Resources["SingnalType"];
                switch (level)
                {
                    case 0:
                        break;
                    case 1:
                        RctA1.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    case 2:
                        RctA1.Style = (Style)this.Resources["SingnalChange"];
                        RctB1.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    case 3:
                        RctA1.Style = (Style)this.Resources["SingnalChange"];
                        RctB1.Style = (Style)this.Resources["SingnalChange"];
                        RctC1.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    case 4:
                        RctA1.Style = (Style)this.Resources["SingnalChange"];
                        RctB1.Style = (Style)this.Resources["SingnalChange"];
                        RctC1.Style = (Style)this.Resources["SingnalChange"];
                        RctD1.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    // Reached with -1 from a reading below -125 dBm. A disconnect passes 0
                    // instead, which only resets the bars.
                    default:
                        TBlockNon1.Visibility = Visibility.Visible;
                        TBlockValue1.Text = "";
                        break;
                }
            }
            else
            {
                RctA2.Style = (Style)this.Resources["SingnalType"];
                RctB2.Style = (Style)this.Resources["SingnalType"];
                RctC2.Style = (Style)this.Resources["SingnalType"];
                RctD2.Style = (Style)this.Resources["SingnalType"];
                switch (level)
                {
                    case 1:
                        RctA2.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    case 2:
                        RctA2.Style = (Style)this.Resources["SingnalChange"];
                        RctB2.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    case 3:
                        RctA2.Style = (Style)this.Resources["SingnalChange"];
                        RctB2.Style = (Style)this.Resources["SingnalChange"];
                        RctC2.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    case 4:
                        RctA2.Style = (Style)this.Resources["SingnalChange"];
                        RctB2.Style = (Style)this.Resources["SingnalChange"];
                        RctC2.Style = (Style)this.Resources["SingnalChange"];
                        RctD2.Style = (Style)this.Resources["SingnalChange"];
                        break;
                    case 0:
                        break;
                    default:
                        TBlockNon2.Visibility = Visibility.Visible;
                        TBlockValue2.Text = "";
                        break;
                }
            }
        }

        /// <summary>
        /// 将列表滚动到显示底部
        /// </summary>
        private void DataGridScrollToEnd()
        {
            // Selecting the last row and scrolling to it keeps the newest reading visible. An
            // empty grid is left as it is.
            if (_historySource.Count > 0)
            {
                dataGridHistoryData.SelectedIndex = _historySource.Count - 1;
                dataGridHistoryData.ScrollIntoView(_historySource[_historySource.Count - 1]);
            }
        }

        /// <summary>
        /// Builds the static prefix that CheckFileName adds a date to. The trailing space separates
        /// the name from the date, so "C:\Logs\rssi.csv" becomes the prefix "C:\Logs\rssi ".
        /// </summary>
        public static void ChangeSaveFileName()
        {
            try
            {
                // The configured path without its extension is used as the file-name prefix.
                if (FileName != "")
                {
                    _fileName = Path.ChangeExtension(FileName, null) + " ";
                }else{
                    _fileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Data\\RSSI_Repeater ";
                }
                 
            }
            catch (Exception ea)
            {
            }
        }

        /// <summary>
        /// 保存到csv文件
        /// </summary>
        /// <param name="message"></param>
        private void SaveHistoryData(String message)
        {
            try
            {
                CheckFileName();
                // Decided before the file is created below, so the header step later knows whether
                // this call made the file.
                bool isNewFile = !File.Exists(FileDateName);
                if (isNewFile)
                {
                    String DirectoryPath = "";
                    // The directory is everything before the last backslash, kept with its
                    // trailing backslash. Only backslash separators are recognised.
                    String[] segments = FileDateName.Split('\\');
                    for (int i = 0; i < (segments.Length - 1); i++)
                    {
                        DirectoryPath += segments[i] + "\\";
                    }
                    if (!Directory.Exists(DirectoryPath))
                    {
                        Directory.CreateDirectory(DirectoryPath);
                    }
                    // Creates an empty file, which the StreamWriter below then opens in append
                    // mode.
                    using (FileStream fs = new FileStream(FileDateName, FileMode.Create))
                    {
                        fs.Close();
                    }
                }
                // Append mode with the system default ANSI encoding. Each reading opens and closes
                // the file again.
                using (StreamWriter sw = new StreamWriter(FileDateName, true, Encoding.Default))
                {
                    // The header is written only into a file that this call created, so each
                    // day's file gets it once, also after a restart.
                    if (isNewFile)
                    {
                        sw.WriteLine("Index,Sender ID,Date Time,Level,dBm Value,Slot,Call Status");
                    }
                    sw.WriteLine(message);
                    sw.Close();
                }
                _isSaveError = false;
            }
            catch (Exception ea)
            {
                // Told once until a reading is saved again, not for every reading.
                if (!_isSaveError)
                {
                    _isSaveError = true;
                    MessageBox.Show("Save history data error!\n" + ea.Message, "Error");
                }
            }
        }

        /// <summary>
        /// 检查文件名，如果文件名不对则修改文件名
        /// </summary>
        private void CheckFileName()
        {
           // Month and day are not zero-padded, so single-digit values give names such as "rssi
           // Y-3-7.csv". A new file starts when the date changes.
           FileDateName = _fileName + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".csv";            
        }

        /// <summary>
        /// 配置窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new settings window is made on each click and shown modally, filled from the
                // current configuration values. TempInterval is a static on SettingWindow and
                // holds the interval text.
                _settingWindow = new SettingWindow();
                _settingWindow.TextPath.Text = CommonTools.GetConfigValue("HistoryData_Path");
                SettingWindow.TempInterval = CommonTools.GetConfigValue("RSSI_Interval");
                _settingWindow.TextTime.Text = SettingWindow.TempInterval;
                _settingWindow.ShowDialog();
            }
            catch(Exception ea) { }
        }

        private void ImageClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TBlockTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void WindowTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ImageMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Ignored while no channel is connected. The button's own text says whether to start or
        /// stop, so the text and the _isUpdateData flag change together.
        /// </summary>
        private void BtnStartTimer_Click(object sender, RoutedEventArgs e)
        {
            if(_channelList.Count <= 0)
            {
                return;
            }
            if(BtnStartTimer.Content.ToString() == "Start")
            {
                _isUpdateData = true;
                BtnStartTimer.Content = "Stop";
                BtnStartTimer.Background = _stopColorBrush;
                // The timer is created in ADK_Initialized. If that failed before the timer was
                // made, UserSettingTimer is null here.
                UserSettingTimer.Enabled = true;
                UserSettingTimer.Start();
            }else{
                _isUpdateData = false;
                BtnStartTimer.Content = "Start";
                BtnStartTimer.Background = _startColorBrush;
                UserSettingTimer.Stop();
            }
        }

        private void ImageVersion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new, modeless version window opens on each click.
            versionWindow = new VersionWindow();
            versionWindow.Show();
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clears the grid only. The CSV file and the running row number are left unchanged.
            _historySource.Clear();
        }
    }
}
