// Stand-in for the radio SDK ADKCoreEngine_CLR, written from the calls that RSSI Repeater and
// RSSI Subscriber make. No repeater or radio is behind it: commands are accepted and numbered, and
// no event is ever raised. The real ADKCoreEngine_CLR.dll replaces this assembly.
// The two programs use two naming sets for one API; where both name the same thing, one value
// carries both names.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ADKCoreEngine_CLR
{
    public enum ServiceType
    {
        ADK_SERVICE_TYPE_RCP,
        ADK_SERVICE_TYPE_SYS,
        LOCATION_SRVC,
        REMOTE_CONTROL_SRVC = ADK_SERVICE_TYPE_RCP,
        SYS_SRVC = ADK_SERVICE_TYPE_SYS
    }

    public enum TimeoutType
    {
        ADK_TIMEOUT_RESPONSE,
        ADK_TIMEOUT_SCAN_TIMER,
        CLIENT_TIMEOUT,
        HOST_TIMEOUT
    }

    public enum OptionCode
    {
        ADK_CMD_RCP_GET_STATUS_HOST,
        RCP_CHANNEL_STATUS_CHECK_REQUEST = ADK_CMD_RCP_GET_STATUS_HOST,
        ADK_CMD_RCP_GET_STATUS_REPLY_HOST = 0x80E7,
        RCP_CHANNEL_STATUS_CHECK_ANSWER = ADK_CMD_RCP_GET_STATUS_REPLY_HOST,
        ADK_CMD_RCP_BROADCAST_RPT_STATUS_HOST = 0xB845,
        RCP_BR_TX_STATUS_UPDATE,
        RCP_BR_RX_STATUS_UPDATE,
        LP_STANDARD_LOCATION_IMMEDIATE_REQUEST,
        LP_STANDARD_LOCATION_IMMEDIATE_ANSWER
    }

    public enum StatusValueType
    {
        ADK_RCP_STATUS_VALUE_ABSOLUTE,
        ABSOLUTE = ADK_RCP_STATUS_VALUE_ABSOLUTE
    }

    public enum ChannelStatusTarget
    {
        ADK_RCP_CHANNEL_STATUS_RSSI_INLPC,
        RSSI = ADK_RCP_CHANNEL_STATUS_RSSI_INLPC
    }

    public enum ChannelType
    {
    }

    public enum ProcessType
    {
        VOICE_TX_OR_RX,
        HANG_TIME,
        CALL_END
    }

    public delegate void ADKEventHandler(EventBase e);

    public class EventBase
    {
    }

    public class ServiceEvent : EventBase
    {
        public OptionCode _opcode;
        public EventData _eventData;
        public int _requestID;
        public uint _channelID;
        public uint _remoteIP;
    }

    /// <summary>
    /// Base of every report, request and answer carried by a ServiceEvent.
    /// </summary>
    public class EventData
    {
        public int _result;
    }

    public class ChannelChangedReport : EventData
    {
        public bool _isDelete;
        public uint _channelID;
        public uint _deviceID;
        public uint _channelIP;
        public byte _soltID;
        public ChannelType _channelType;
    }

    public class ChannelStatusCheckRequest : EventData
    {
        public StatusValueType _valueType;
        public ChannelStatusTarget _target;
    }

    public class ChannelStatusResult
    {
        /// <summary>
        /// The reading in dBm, held as its two's complement.
        /// </summary>
        public uint value;
    }

    public class ChannelStateCheckAnswer : EventData
    {
        public List<ChannelStatusResult> _resultList = new List<ChannelStatusResult>();
    }

    public class BroadcaseRepeaterStateReport : EventData
    {
        public enum Status
        {
            ADK_RCP_BROADCAST_STATUS_CALLON,
            ADK_RCP_BROADCAST_STATUS_CALLOVER,
            ADK_RCP_BROADCAST_STATUS_BACKTOIDLE,
            ADK_RCP_BROADCAST_STATUS_LOCAL_REPEATING,
            ADK_RCP_BROADCAST_STATUS_LOCAL_HANG_TIME,
            ADK_RCP_BROADCAST_STATUS_CHANNEL_HANG_TIME,
            ADK_RCP_BROADCAST_STATUS_SLEEP
        }

        public Status _status;
        public uint _senderID;
    }

    public class BroadcastTransmitStateReport : EventData
    {
        public ProcessType _processType;
    }

    public class BroadcastReceivedStateReport : EventData
    {
        public ProcessType _process;
    }

    public class StandardLocationImmediateRequest : EventData
    {
        public uint _deviceID;
        public bool _isStation;

        public StandardLocationImmediateRequest(uint deviceID)
        {
            _deviceID = deviceID;
        }
    }

    public class GPSData
    {
        /// <summary>
        /// 'V' (86) when no position is available.
        /// </summary>
        public sbyte status;
        public string latitude;
        public string longitude;
        public string speed;
        /// <summary>ddMMyy</summary>
        public string date;
        /// <summary>HHmmss</summary>
        public string time;
        public string direction;
    }

    public class GPSDataReport : EventData
    {
        public GPSData _gpsData;
    }

    public class ServiceBase
    {
        private ADKEventHandler _handler;
        private Dictionary<TimeoutType, int> _timeOuts = new Dictionary<TimeoutType, int>();
        private int _requestID = 0;

        public void Register(ADKEventHandler handler)
        {
            _handler = handler;
        }

        public void SetTimeOut(int timeOut, TimeoutType type)
        {
            _timeOuts[type] = timeOut;
        }

        /// <summary>
        /// Returns a new request ID on every call. No device answers it.
        /// </summary>
        public int SendCommand(EventData request, OptionCode opcode, uint channelID)
        {
            return Interlocked.Increment(ref _requestID);
        }
    }

    public class ADKFramework
    {
        private Dictionary<ServiceType, ServiceBase> _services = new Dictionary<ServiceType, ServiceBase>();
        private Dictionary<uint, int> _heartBeatIntervals = new Dictionary<uint, int>();

        public void Initialize()
        {
            foreach (ServiceType type in Enum.GetValues(typeof(ServiceType)))
            {
                _services[type] = new ServiceBase();
            }
        }

        /// <summary>
        /// Returns the same service on every call, or null before Initialize.
        /// </summary>
        public ServiceBase GetService(ServiceType type)
        {
            ServiceBase service;
            _services.TryGetValue(type, out service);
            return service;
        }

        public void SetHeardBeatInterval(uint channelID, int interval)
        {
            _heartBeatIntervals[channelID] = interval;
        }
    }
}
