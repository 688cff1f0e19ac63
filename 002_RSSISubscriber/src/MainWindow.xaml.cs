/*
 * Polls a radio's received signal strength and GPS position through the ADK services, then shows
 * and logs each reading. ADK_Initialized registers handlers for the system, remote control and
 * location services and builds two timers. System events fill the channel list, and the Start
 * button turns on the timers and the _isUpdateData flag that the remote control and location
 * handlers check. Each RSSI tick sends a status request for the first channel and stores its
 * request id. The answer handler accepts only stored ids, joins the dBm value with the GPS and
 * call status fields that the other handlers keep, and hands the row to the UI thread. There the
 * row goes into a grid capped at 100 rows, the signal bars are redrawn, and a comma-separated line
 * is appended to a file named per day.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ADKCoreEngine_CLR;

using System.Timers;
using System.Media;

namespace RSSI_Subscriber
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Connection details of one channel from a system service report. Because this is a
		/// struct, the list holds copies, so a changed field takes effect only if it is written
		/// back into the list.
		/// </summary>
		struct Channel
		{
			public uint channelID { get; set; }
			public uint ip { get; set; }
			public uint deviceID { get; set; }       //ID
			public byte slotID { get; set; }
			public ChannelType channelType { get; set; }
			public bool isPlaySound { get; set; }

		}

		/// <summary>
		/// Single ADK instance; every service lookup, request and heartbeat setting in this window
		/// goes through it, after Initialize in ADK_Initialized.
		/// </summary>
		private ADKFramework _adk = new ADKFramework();
		/// <summary>
		/// Last GPS values written by EventHandler_LP and copied into each new history row.
		/// Removing the channel also clears the time, speed and direction, but not these two
		/// strings.
		/// </summary>
		private string _latString="";
		private string _lngString="";
		private string _gpsTime = "";
		private string _gpsSpeed = "";
		private string _gpsDirection="";

		/// <summary>
		/// Row counter, raised only for readings at or above -125 dBm; clearing the grid does not
		/// reset it, so CSV indexes keep rising while the window is open.
		/// </summary>
		private int _index = 0;
		/// <summary>
		/// Call status text for the next row. CallStatusType sets it, and it is blanked after a
		/// "Call End" row is recorded, so the end appears in one row only.
		/// </summary>
		private string _callStatus="";
		private ObservableCollection<Channel> _channelList = new ObservableCollection<Channel>();
		/// <summary>
		/// Ids of RSSI checks sent by TimerUserSetting_Elapsed; RCPChannelStatusHandle drops any
		/// answer whose id is not a key here.
		/// </summary>
		private ConcurrentDictionary<int,string> _requestIDMap=new ConcurrentDictionary<int, string>(); 
		private ObservableCollection<HistoryData> _historySource = new ObservableCollection<HistoryData>();
		private SolidColorBrush _startColorBrush=new SolidColorBrush(Color.FromArgb(255, 165, 192, 238));
		private SolidColorBrush _stopColorBrush=new SolidColorBrush(Color.FromArgb(255, 193, 111, 111));
		/// <summary>
		/// Low 24 bits of the remote IP of the current received voice call, or empty after the call
		/// ends.
		/// </summary>
		private string _senderId="";
		/// <summary>
		/// Set after a save failure so that the error box appears once; a successful save clears
		/// it.
		/// </summary>
		private bool _isSaveError=false;
		SettingWindow _settingWindow = null;
		private static string _fileName = "";

        /// <summary>
        /// These System.Timers timers raise Elapsed on a thread-pool thread, so their handlers
        /// reach UI elements only through a Dispatcher. ADK_Initialized creates them and the Start
        /// button runs them.
        /// </summary>
        public static System.Timers.Timer UserSettingTimer;
		public static System.Timers.Timer LocalGPSTimer;

		/// <summary>
		/// Set by the Start button; while it is false, remote control and location events are
		/// dropped on arrival.
		/// </summary>
		private bool _isUpdateData = false;
        private sbyte gpsUnavailable = 86; //Value 'V' typically indicates that the GPS location is unavailable

        /// <summary>
        /// RCPChannelStatusHandle compares against this to know when to blank the status after
        /// logging it.
        /// </summary>
        private static string CALL_END="Call End";

		/// <summary>
		/// Configured CSV path. An empty value makes ChangeSaveFileName use a Data folder under the
		/// application base. FileDateName holds the full path for the current day and is rebuilt
		/// before each save.
		/// </summary>
		public static string FileName = CommonTools.GetConfigValue("HistoryData_Path");
		public static string FileDateName = "";

		/// <summary>
		/// Defaults in milliseconds; ADK_Initialized replaces them with the configured seconds
		/// times 1000.
		/// </summary>
		public static int RSSIInterval = 2000;
		public static int GPSInterval = 5000;
		private VersionWindow versionWindow;

		public MainWindow()
		{
			InitializeComponent();
			// Sets the file name prefix before any reading can be saved.
			ChangeSaveFileName();
		}

		public void ADK_Initialized(object sender, EventArgs e)
		{
			try
			{
				// The config holds seconds, so a value of "2" gives 2000 ms. A missing or
				// non-numeric value shows an error and closes the window.
				RSSIInterval = int.Parse(CommonTools.GetConfigValue("RSSI_Interval")) * 1000;
				GPSInterval = int.Parse(CommonTools.GetConfigValue("GPS_Interval")) * 1000;
			}
			catch
			{
				MessageBox.Show("Read configuration error!", "Error");
				this.Close();
			}
            try
            {
                _adk.Initialize();

                // A service the ADK does not return is skipped, and its handler then never runs.
                ServiceBase remoteControlProtocol = _adk.GetService(ServiceType.REMOTE_CONTROL_SRVC);

                if (null != remoteControlProtocol)
                {
                    remoteControlProtocol.Register(new ADKEventHandler(EventHandler_RCP));
                    remoteControlProtocol.SetTimeOut(15000, TimeoutType.CLIENT_TIMEOUT);
                    remoteControlProtocol.SetTimeOut(15000, TimeoutType.HOST_TIMEOUT);
                }

                ServiceBase locationProtocol = _adk.GetService(ServiceType.LOCATION_SRVC);

                if (null != locationProtocol)
                {
                    locationProtocol.Register(new ADKEventHandler(EventHandler_LP));
					locationProtocol.SetTimeOut(10000, TimeoutType.CLIENT_TIMEOUT);
                    locationProtocol.SetTimeOut(10000, TimeoutType.HOST_TIMEOUT);
                }
                ServiceBase sysProtocol = _adk.GetService(ServiceType.SYS_SRVC);
                if (null != sysProtocol)
                {
                    // Errors from registering the system handler are ignored. Channels join the
                    // list only through that handler, so without it Start does nothing.
                    try
                    {
                        sysProtocol.Register(new ADKEventHandler(EventHandler_SYS));
                    }
                    catch (Exception)
                    {
                        
                    }

                }
                // Binds the grid to the collection that RCPChannelStatusHandle fills on the UI
                // thread.
                dataGridHistoryData.ItemsSource = _historySource;

                // The timers are created here but not started; BtnStartTimer_Click starts and
                // stops them.
                UserSettingTimer = new System.Timers.Timer(RSSIInterval);
                UserSettingTimer.Elapsed += new ElapsedEventHandler(TimerUserSetting_Elapsed);

                LocalGPSTimer = new System.Timers.Timer(GPSInterval);
                LocalGPSTimer.Elapsed += new ElapsedEventHandler(_localGPSTimer_Elapsed);
            }
            catch
            {
                MessageBox.Show("ADK Initial error!", "Error");
                this.Close();
            }
		}

        /// <summary>
        /// Asks the location service for an immediate position of the first channel's device; the
        /// answer arrives in EventHandler_LP. The request id is only logged and not tracked, so any
        /// location answer is accepted. Errors are swallowed so that one failed tick does not
        /// disturb later ones.
        /// </summary>
        private void _localGPSTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (_channelList.Count > 0)
                {
                    StandardLocationImmediateRequest standardLocationImmediateRequest = new StandardLocationImmediateRequest(_channelList[0].deviceID);
                    standardLocationImmediateRequest._isStation = true;
                    int requestId = _adk.GetService(ServiceType.LOCATION_SRVC).SendCommand(standardLocationImmediateRequest, OptionCode.LP_STANDARD_LOCATION_IMMEDIATE_REQUEST, _channelList[0].channelID);
                    Console.WriteLine(DateTime.Now+"    查询Local GPS requestID:   "+requestId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends an absolute RSSI status check on the first channel and stores the returned id, so
        /// that the answer is passed on when it arrives. With no channel, the connection text is
        /// set instead. EventHandler_RCP also calls this directly, with null arguments, at the
        /// start and end of a received call.
        /// </summary>
        private void TimerUserSetting_Elapsed(object sender, ElapsedEventArgs e)
        {
           
            try
            {
                if (_channelList.Count > 0)
                {
                    ChannelStatusCheckRequest csr = new ChannelStatusCheckRequest();
                    csr._valueType = StatusValueType.ABSOLUTE;
                    csr._target = ChannelStatusTarget.RSSI;
                    int requestId = _adk.GetService(ServiceType.REMOTE_CONTROL_SRVC).SendCommand(csr, OptionCode.RCP_CHANNEL_STATUS_CHECK_REQUEST, _channelList[0].channelID);
                    if (-1 == requestId)
                    {
                        // A -1 id is only logged here; it still goes into the map below like any
                        // other id.
                        Console.WriteLine(DateTime.Now+"    查询RSSI requestID:   "+requestId);
                    }
                    // A request id already in the map means the answer is still being waited on,
                    // so the id is not added again.
                    if (_requestIDMap.ContainsKey(requestId))
                    {
                        return;
                    }
                    _requestIDMap.TryAdd(requestId, "DB_VALUE");
                }
                else
                {
                    // This runs on a timer thread, so the text block is changed through its
                    // Dispatcher.
                    TBlockConnection.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
                      () =>
                      {
                          TBlockConnection.Text = "Device disconnected!";
                      }
                    ));
                }
            }
            catch
            {
                // ignored

            }
        }

        /// <summary>
        /// Keeps _channelList in step with channel reports from the system service. A delete report
        /// removes the channel with that id and resets the GPS fields and the display; any other
        /// report appends a new channel. Events that are not channel reports are ignored.
        /// </summary>
        private void EventHandler_SYS(EventBase e)
        {
            try
            {
                ServiceEvent eventData = e as ServiceEvent;
                if (null == eventData)
                {
                    return;
                }

                ChannelChangedReport ccrep = eventData._eventData as ChannelChangedReport;
                if (null == ccrep)
                {
                    return;
                }

                if (ccrep._isDelete)
                {
                    for (int i = 0; i < _channelList.Count; i++)
                    {
                        if (ccrep._channelID == _channelList[i].channelID)
                        {
                            _channelList.RemoveAt(i);
                            _gpsDirection = "";
                            _gpsTime = "";
                            _gpsSpeed = "";

                            TBlockConnection.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
                                () =>
                                {
                                    TBlockConnection.Text = "Device disconnected!";
                                    TblockLat.Text = "";
                                    TblockLng.Text = "";
                                    TBlockValue.Text = "";
                                    TBlockNon.Visibility = Visibility.Visible;
                                    // Level 0 resets all four bars to the idle style. It does not
                                    // hide the no-signal text made visible just above.
                                    FillRSSILevel(0);

                                }
                              ));
                        }
                    }
                }
                else
                {
                    // Only the first channel in the list is used by the timers and by the GPS text
                    // block.
                    Channel channel = new Channel();
                    channel.channelID = ccrep._channelID;
                    channel.deviceID = ccrep._deviceID;
                    channel.ip = ccrep._channelIP;
                    channel.slotID = ccrep._soltID;
                    channel.isPlaySound = false;
                    channel.channelType = ccrep._channelType;
                    _channelList.Add(channel);

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
                           ()=>
                           {
                               TBlockConnection.Text = "Device:  " + channel.deviceID + "  is connected!";
                               // Sets the new channel's heartbeat interval to 0 on the UI thread,
                               // right after the connection text.
                               _adk.SetHeardBeatInterval(channel.channelID, 0);
                           }
                         ));
                }

            }
            catch (Exception)
            {
                
            }
        }

		/// <summary>
		/// Routes remote control events while updating is on. Status check answers go to
		/// RCPChannelStatusHandle; transmit and receive reports set the call status. A receive
		/// report for voice or call end also sends an immediate RSSI and GPS request, so a reading
		/// is requested around each call change.
		/// </summary>
		private void EventHandler_RCP(EventBase e)
		{
			try
			{
				if (!_isUpdateData)
				{
					return;
				}
				ServiceEvent eventData =e as ServiceEvent;
				if (null == eventData || null == eventData._eventData)
				{
					return;
				}
				switch (eventData._opcode)
				{
					case OptionCode.RCP_CHANNEL_STATUS_CHECK_ANSWER:
					ChannelStateCheckAnswer csa = eventData._eventData as ChannelStateCheckAnswer;
					if (null != csa)
					{
						RCPChannelStatusHandle(csa, eventData._requestID);
					}
					break;
				   case OptionCode.RCP_BR_TX_STATUS_UPDATE:
					BroadcastTransmitStateReport transportStatus =eventData._eventData as BroadcastTransmitStateReport;
					if (null != transportStatus)
					{
						CallStatusType("TX", transportStatus._processType.ToString());
					}
					break;
				   case OptionCode.RCP_BR_RX_STATUS_UPDATE:
					BroadcastReceivedStateReport receivedStatus = eventData._eventData as BroadcastReceivedStateReport;
					if (null != receivedStatus)
					{
						if (receivedStatus._process == ProcessType.VOICE_TX_OR_RX)
						{
							_localGPSTimer_Elapsed(null, null);
							TimerUserSetting_Elapsed(null, null);
							// Example: a remote IP of 0x0A000123 masked with 0x00FFFFFF leaves
							// 0x000123, stored as "291".
							_senderId = ((int)eventData._remoteIP & 0x00FFFFFF).ToString();
						}
						if (receivedStatus._process == ProcessType.CALL_END)
						{
							_localGPSTimer_Elapsed(null, null);
							TimerUserSetting_Elapsed(null, null);
							_senderId = "";
						}
						// CallStatusType matches on the enum's name text, so the names
						// VOICE_TX_OR_RX, HANG_TIME and CALL_END must match its case labels.
						CallStatusType("RX", receivedStatus._process.ToString());
					}
					break;

				}


			   


			 }
			catch (Exception)
			{
			   
			}
		}

        /// <summary>
        /// Turns a process type name and a direction into the call status text; any name not listed
        /// gives "Unknow".
        /// </summary>
        private void CallStatusType(string type,string status)
        {
            switch (status)
            {
                case "VOICE_TX_OR_RX":
                    if (type == "TX")
                    {
                        _callStatus = "Call TX Establish";
                    }
                    else
                    {
                        _callStatus = "Call RX Establish";
                    }
                    break;
                case "HANG_TIME":
                    _callStatus = "Call Hang";
                    break;
                case "CALL_END":
                    _callStatus = CALL_END;
                    break;
                default:
                    _callStatus = "Unknow";
                    break;
            }
        }

		/// <summary>
		/// Turns an RSSI answer into a history row. Answers with unknown request ids are dropped,
		/// and the first result's value becomes the dBm reading. Readings below -125 only update
		/// the bars; all others are stamped with the current GPS and call fields, given a level and
		/// handed to the UI thread.
		/// </summary>
		private void RCPChannelStatusHandle(ChannelStateCheckAnswer csca, int requestId)
		{

			try
			{
				if (null == csca)
				{
					return;
				}
				if (!_requestIDMap.ContainsKey(requestId))
				{
					return;
				}
				HistoryData hisData = new HistoryData();
				// The value is parsed as unsigned and cast to int, so in the default unchecked
				// context a negative reading sent as its 32-bit pattern comes back signed:
				// 4294967206 becomes -90. Text that is not unsigned digits throws, and the catch
				// logs it.
				hisData.dBmValue = (int)UInt32.Parse(csca._resultList[0].value.ToString());
				Console.WriteLine(DateTime.Now+"    "+hisData.dBmValue);
				// Below -125 dBm the reading is not counted, shown or saved; level -1 makes
				// FillRSSILevel show the no-signal text.
				if (hisData.dBmValue < -125)
				{
					hisData.Level = -1;
					TBlockNon.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
					() =>
					{
						FillRSSILevel(hisData.Level);
					}
				   ));
					return;
				}
				else
				{
					TBlockNon.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
					()=>
					{
						TBlockNon.Visibility = Visibility.Collapsed;
					}
				   ));
				}
				// Shared fields are copied into the row here, on the event thread, so later GPS or
				// call updates do not change a row already built.
				_index++;
				hisData.Index = _index;
				hisData.SenderId = _senderId;
				hisData.DateTime = System.DateTime.Now.ToString();
				hisData.Latitude = _latString;
				hisData.Longtitute = _lngString;
				hisData.CallStatus = _callStatus;
                hisData.GPSTime = _gpsTime;
                hisData.GPSSpeed = _gpsSpeed;
                hisData.GPSDirection = _gpsDirection;

				if (_callStatus == CALL_END)
				{
					_callStatus = "";
				}

				// Level table by dBm: -125 to -106 is 0, -105 to -99 is 1, -98 to -92 is 2, -91 to
				// -84 is 3, and -83 and above is 4. The ranges leave no gap for whole numbers; for
				// example, -95 gives level 2 and two lit bars.
				if (hisData.dBmValue >= -125 && hisData.dBmValue <= -106)
				{
					hisData.Level = 0;
				}
				if (hisData.dBmValue >= -105 && hisData.dBmValue <= -99)
				{
					hisData.Level = 1;
				}
				if (hisData.dBmValue >= -98 && hisData.dBmValue <= -92)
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
				
				// Grid, labels, file and bars are touched only on the UI thread, and Invoke blocks
				// the event thread until this work is done.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					() =>
					{
						// Keeps at most 100 rows by removing the oldest before adding the new one.
						if (_historySource.Count >= 100)
						{
							_historySource.RemoveAt(0);
						}
						  _historySource.Add(hisData);
						  DataGridScrollToEnd();
                        // The fixed-width yyyyMMddHHmmss text is cut by position into the year,
                        // month, day, hour and minute labels.
                        string dateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
                        TBlockYear.Text = dateTime.Substring(0, 4);
						TBlockMonth.Text=dateTime.Substring(4,2);
						TBlockDay.Text=dateTime.Substring(6,2);
						TBlockHour.Text=dateTime.Substring(8,2);
						TBlockMin.Text=dateTime.Substring(10,2);
						TblockLat.Text = hisData.Latitude;
						TblockLng.Text = hisData.Longtitute;
						TBlockValue.Text = hisData.dBmValue.ToString();

						// The field order matches the header that SaveHistoryData writes into a
						// new file.
						SaveHistoryData(hisData.Index + "," + hisData.SenderId + "," + hisData.DateTime + "," + hisData.Level + "," + hisData.dBmValue + "," + hisData.Latitude + "," + hisData.Longtitute + "," + hisData.CallStatus + "," + hisData.GPSTime + "," + hisData.GPSSpeed + "," + hisData.GPSDirection);
						FillRSSILevel(hisData.Level);
						


					}
				  ));

                

            
             }
            catch(Exception ef)
            {
                Console.WriteLine(ef);
            }

		}

        /// <summary>
        /// Selects the last row and scrolls it into view so the newest reading is visible; does
        /// nothing when the grid is empty.
        /// </summary>
        private void DataGridScrollToEnd()
        {
            if (_historySource.Count <= 0)
            {
                return;
            }
            dataGridHistoryData.SelectedIndex = _historySource.Count - 1;
            dataGridHistoryData.ScrollIntoView(_historySource[_historySource.Count - 1]);
        }

		/// <summary>
		/// Stores the last GPS fix from location answers while updating is on. Latitude and
		/// longitude are blanked first and set again only for a present fix that is not marked 'V'
		/// and has both coordinates. Rows taken after a failed fix therefore have empty
		/// coordinates, while time, speed and direction keep their earlier values.
		/// </summary>
		private void EventHandler_LP(EventBase e)
		{
			try
			{
				if (!_isUpdateData)
				{
					return;
				}
				ServiceEvent eventData = e as ServiceEvent;
				if (null == eventData)
				{
					return;
				}
				// Answers with result code 253 are dropped before the opcode is checked.
				if (eventData._eventData._result == 253)
				{
					return;
				}
                switch (eventData._opcode)
				{

					case OptionCode.LP_STANDARD_LOCATION_IMMEDIATE_ANSWER:
					{
						GPSDataReport gpsData = eventData._eventData as GPSDataReport;
						_latString = "";
						_lngString = "";
                        if (null != gpsData && gpsData._gpsData != null && gpsData._gpsData.status != gpsUnavailable && gpsData._gpsData.latitude != "" && gpsData._gpsData.longitude != "" )
						{
							_gpsSpeed = gpsData._gpsData.speed;

                            // ParseDateTime returns a DateTime of unspecified kind, which
                            // ToLocalTime treats as UTC. Its fallback, DateTime.Now, is already
                            // local and stays unchanged.
                            _gpsTime = ParseDateTime(gpsData._gpsData.date, gpsData._gpsData.time).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
							
                            _gpsDirection = gpsData._gpsData.direction;

                            _latString = ParseLatLng(gpsData._gpsData.latitude);

                            _lngString = ParseLatLng(gpsData._gpsData.longitude);

                            Console.WriteLine(DateTime.Now + "    Lat: " + _latString + "   Lng:  " + _lngString);

						}
					}
					break;


				}

			}
			catch (Exception)
			{

			}

		}

        private string ParseLatLng(string latlng)
        {
            string[] temp;
            string latStr,latStr2;
            double result;
            try
            {
                // The input is in NMEA form: degrees followed by two minute digits, then decimal
                // minutes. For example, "3114.5678" gives 31 + 14.5678/60 = 31.242797. There is no
                // hemisphere sign, so every result is positive. Any input without a '.' or shorter
                // than 3 digits throws and returns "". Numbers are read and written with a '.'
                // whatever the system's culture.
                temp = latlng.Split('.');
                latStr = temp[0].Substring(0, temp[0].Length - 2);
                latStr2 = temp[0].Substring(temp[0].Length - 2, 2)+"."+temp[1];
                // The minutes are divided by 60 and rounded to six decimals before the degrees are
                // added.
                result = double.Parse(latStr, CultureInfo.InvariantCulture) + Math.Round(double.Parse(latStr2, CultureInfo.InvariantCulture) / 60, 6);
                return result.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
            return "";

        }

        /// <summary>
        /// Joins the GPS date (ddMMyy) and time (HHmmss) into yyyyMMddHHmmss, with "20" before the
        /// two-digit year. Text of the wrong length or with bad values throws, and the current PC
        /// time is returned instead.
        /// </summary>
        private DateTime ParseDateTime(string date, string time)
        {
            try
            {
                string dateTime = "20"+date.Substring(4, 2) + date.Substring(2, 2) + date.Substring(0, 2)+time;

                return DateTime.ParseExact(dateTime, "yyyyMMddHHmmss", null);
            }
            catch (Exception)
            {
            }
            return DateTime.Now;
        }

		/// <summary>
		/// Draws the four signal bars. All bars are reset to the idle style, then the first n are
		/// lit for level n from 1 to 4. Level 0 lights none; any other level, such as -1, also
		/// shows the no-signal text and clears the dBm label. UI elements are set directly, so
		/// callers run it on the UI thread.
		/// </summary>
		private void FillRSSILevel(int level)
		{
			RctA.Style = (Style)this.Resources["SingnalType"];
			RctB.Style = (Style)this.Resources["SingnalType"];
			RctC.Style = (Style)this.Resources["SingnalType"];
			RctD.Style = (Style)this.Resources["SingnalType"];
			switch (level)
			{
				case 1:
					RctA.Style = (Style)this.Resources["SingnalChange"];

					break;
				case 2:
					RctA.Style = (Style)this.Resources["SingnalChange"];
					RctB.Style = (Style)this.Resources["SingnalChange"];

					break;
				case 3:
					RctA.Style = (Style)this.Resources["SingnalChange"];
					RctB.Style = (Style)this.Resources["SingnalChange"];
					RctC.Style = (Style)this.Resources["SingnalChange"];
					break;
				case 4:
					RctA.Style = (Style)this.Resources["SingnalChange"];
					RctB.Style = (Style)this.Resources["SingnalChange"];
					RctC.Style = (Style)this.Resources["SingnalChange"];
					RctD.Style = (Style)this.Resources["SingnalChange"];
					break;
				case 0:
					break;

				default:
					TBlockNon.Visibility = Visibility.Visible;
					TBlockValue.Text = "";
					break;
			}
		}

        /// <summary>
        /// Builds the path prefix that CheckFileName completes with the date. For example, a
        /// configured path "Logs\rssi.csv" gives the prefix "Logs\rssi ".
        /// </summary>
        public static void ChangeSaveFileName()
        {
            try
            {
                if (FileName != "")
                {
                    // The extension is dropped. A space is added so the date in CheckFileName
                    // follows it.
                    _fileName = Path.ChangeExtension(FileName, null) + " ";
                }
                else
                {
                    _fileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"Data\RSSI_Subscriber ";
                }
            }
            catch (Exception)
            {

                // ignored
            }

        }

		/// <summary>
		/// Appends one CSV line to the current day's file, creating its folder and the empty file
		/// first when the file does not exist.
		/// </summary>
		private void SaveHistoryData(string message)
		{

			try
			{
				// The name is recomputed for every line, so the first reading after midnight goes
				// into a new file.
				CheckFileName();
				bool isNewFile = !File.Exists(FileDateName);
				if (isNewFile)
				{
					// The folder path is rebuilt from every backslash-separated segment except the
					// last, each followed by a backslash.
					string directoryPath = "";
					string[] segments = FileDateName.Split('\\');
					for (int i = 0; i < segments.Length - 1; i++)
					{
						directoryPath += segments[i] + @"\";
					}
					if (!Directory.Exists(directoryPath))
					{
						Directory.CreateDirectory(directoryPath);
					}

					using (FileStream fs = new FileStream(FileDateName, FileMode.Create)) { fs.Close(); }
				}
				// Appends with Encoding.Default, the system's default code page.
				using (var sw = new StreamWriter(FileDateName, true, Encoding.Default))
				{
					// The header is written only into a file that this call created, so each
					// day's file gets it once, also after a restart.
					if (isNewFile)
					{
						sw.WriteLine("Index,Sender ID,Date Time,Level,dBm Value,Latitude,Longtitude,Call Status,GPS Time,GPS Speed(knots),GPS Direction(degree)");
					}
					sw.WriteLine(message);
					sw.Close();
				}
				_isSaveError = false;
			}

			catch (Exception ex)
			{
				// Told once until a reading is saved again, not for every reading.
				if (!_isSaveError)
				{
					_isSaveError = true;
					MessageBox.Show("Save history data error!\n" + ex.Message, "Error");
				}
			}
		}

		/// <summary>
		/// Completes the prefix with Year-Month-Day and ".csv". The parts have no leading zeros, so
		/// month 9 and day 3 appear as "-9-3".
		/// </summary>
		private void CheckFileName()
		{
			FileDateName = _fileName + System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + ".csv";
		}

		/// <summary>
		/// Opens the settings dialog modally, filled with the current config values.
		/// SettingWindow.TempInterval is set to the RSSI interval as read before the dialog opens.
		/// </summary>
		private void BtnConfig_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				_settingWindow = new SettingWindow();
				_settingWindow.TextPath.Text = CommonTools.GetConfigValue("HistoryData_Path");
				_settingWindow.comBoxGpsInterval.Text = CommonTools.GetConfigValue("GPS_Interval");
				SettingWindow.TempInterval = CommonTools.GetConfigValue("RSSI_Interval");
				_settingWindow.TextTime.Text = SettingWindow.TempInterval;
				_settingWindow.ShowDialog();
			}
			catch
			{
				// ignored

			}
		}

		/// <summary>
		/// Works only once a channel exists and toggles on the button's own text. "Start" turns on
		/// event handling and both timers and relabels the button "Stop"; any other text turns them
		/// off again.
		/// </summary>
		private void BtnStartTimer_Click(object sender, RoutedEventArgs e)
		{
			if (_channelList.Count <= 0)
			{
				return;
			}
			if (BtnStartTimer.Content.ToString()== "Start")
			{
				_isUpdateData = true;
				BtnStartTimer.Content = "Stop";
				BtnStartTimer.Background=_stopColorBrush;
				UserSettingTimer.Enabled = true;
				UserSettingTimer.Start();

				LocalGPSTimer.Enabled = true;
				LocalGPSTimer.Start();
			}
			else
			{
				_isUpdateData = false;
				BtnStartTimer.Content = "Start";
				BtnStartTimer.Background=_startColorBrush;
				UserSettingTimer.Stop();
				UserSettingTimer.Enabled = false;

				LocalGPSTimer.Stop();
				LocalGPSTimer.Enabled = false;
				

			}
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

        private void ImageVersion_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new version window is opened on each click.
            versionWindow = new VersionWindow();
            versionWindow.Show();
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the grid; the CSV file and the row counter are left as they are.
            _historySource.Clear();
        }

        /// <summary>
        /// Sends the same one-off location request as a GPS timer tick, even while updating is
        /// stopped. EventHandler_LP drops the answer while _isUpdateData is false.
        /// </summary>
        private void TBlockGPS_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_channelList.Count > 0)
                {
                    StandardLocationImmediateRequest standardLocationImmediateRequest = new StandardLocationImmediateRequest(_channelList[0].deviceID);
                    standardLocationImmediateRequest._isStation = true;
                    int requestId = _adk.GetService(ServiceType.LOCATION_SRVC).SendCommand(standardLocationImmediateRequest, OptionCode.LP_STANDARD_LOCATION_IMMEDIATE_REQUEST, _channelList[0].channelID);
                    Console.WriteLine(DateTime.Now + "    查询Local GPS requestID:   " + requestId);
                }
            }
            catch (Exception)
            {
            }



        }
    }
}
