/*
 * Checks that each program's CommonTools.SetConfigValue stores a setting that GetConfigValue
 * returns at once and that the configuration file on disk holds. Each test reads the current
 * value, switches it to a different one, saves it, then checks both the API and the raw XML.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RSSI.Tests
{
    /// <summary>
    /// Both programs' CommonTools write the same configuration file of this test run, so these
    /// cases stay in one class and run one after the other.
    /// </summary>
    public class CommonToolsTests
    {
        private static string ValueOnDisk(string key)
        {
            // Parses the file's XML directly rather than through ConfigurationManager, so a match
            // proves the value reached disk; Single throws unless the key appears exactly once.
            XDocument document = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            return document.Root.Element("appSettings").Elements("add")
                .Single(add => (string)add.Attribute("key") == key).Attribute("value").Value;
        }

        private static string OtherInterval(string current)
        {
            // Always differs from the current value: "7" gives "8", and anything else, null
            // included, gives "7", so a save that changes nothing fails the asserts.
            return current == "7" ? "8" : "7";
        }

        [Fact]
        public void RepeaterSavedSettingIsReadBackAndStoredOnDisk()
        {
            string interval = OtherInterval(RSSI_Repeater.CommonTools.GetConfigValue("RSSI_Interval"));

            RSSI_Repeater.CommonTools.SetConfigValue("RSSI_Interval", interval);

            Assert.Equal(interval, RSSI_Repeater.CommonTools.GetConfigValue("RSSI_Interval"));
            Assert.Equal(interval, ValueOnDisk("RSSI_Interval"));
        }

        [Fact]
        public void SubscriberSavedSettingIsReadBackAndStoredOnDisk()
        {
            string interval = OtherInterval(RSSI_Subscriber.CommonTools.GetConfigValue("GPS_Interval"));

            RSSI_Subscriber.CommonTools.SetConfigValue("GPS_Interval", interval);

            Assert.Equal(interval, RSSI_Subscriber.CommonTools.GetConfigValue("GPS_Interval"));
            Assert.Equal(interval, ValueOnDisk("GPS_Interval"));
        }
    }
}
