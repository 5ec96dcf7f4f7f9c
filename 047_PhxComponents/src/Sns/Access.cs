/*
 * Wraps a device registry reached over plain HTTP, where every call builds a GET URL under /SNS/
 * on the configured server and reads the XML reply. GetSnsResponse is the single entry point for
 * the request: it pings the server through CheckServer, loads the reply into an XmlDocument and
 * hands the root element to an Analyse* method that turns it into a Device, a Device array, a
 * string list or a success flag. GetDevice stores a clone of the fetched device in deviceShadow,
 * and Set later sends only the fields that differ from that snapshot, so GetDevice must run before
 * Set for the same UID. Every failure is recorded in lastError, either as one of the local
 * ErrorCodes or as the number the server returns in an snserror element, and callers read it
 * through GetLastErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

using Dalranix.Cps.Framework;

namespace Sns
{
    // ----------------------------------------------------------------
    //
    // ----------------------------------------------------------------
    public class Access
    {
        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public enum DeviceEvent
        {
            /// <summary>
            /// The numeric value is what SetDeviceEvent sends as the event query parameter, so
            /// MachineReady goes out as event=1.
            /// </summary>
            MachineReady = 1
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public enum ErrorCodes
        {
            /// <summary>
            /// Local error codes written to lastError. They share that field with the codes the
            /// server reports in snserror replies, which HandleResponseError stores unchanged.
            /// </summary>
            PingFailed = 100,
            XmlReadFailed = 101,
            InvalidDevice = 102,
            InvalidFilter = 103,
            InvalidParams = 104
        }

        /// <summary>
        /// Query key that starts the encoded list of EvpInfo entries in the register request built
        /// by SetEvpInfo.
        /// </summary>
        private const string EvpInfoTag = "&evp=";

        private readonly string snsServerName;
        /// <summary>
        /// Snapshot of the device as last read by GetDevice or last written by a successful Set.
        /// Set compares against it to find changed fields, and it stays null until GetDevice
        /// returns a device.
        /// </summary>
        private Device deviceShadow;
        /// <summary>
        /// Error code of the most recent operation, 0 meaning none. Most paths reset it on entry,
        /// and GetSnsResponse always resets it, so a value survives only until the next request.
        /// </summary>
        private short lastError;
        /// <summary>
        /// Names of every DeviceParameter member. CheckFilter uses this list to accept only known
        /// names on the left side of each filter expression.
        /// </summary>
        private readonly List<string> deviceParams = new();

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public Access(string server)
        {
            // The server string is stored as given and not checked here; an unreachable or
            // malformed server shows up later as PingFailed when CheckServer runs.
            this.snsServerName = server;
            // Collecting the enum names once lets CheckFilter compare plain strings without
            // parsing each filter key back into the enum.
            this.deviceParams.AddRange(Enum.GetNames(typeof(DeviceParameter)));
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public bool TraceEnabled { get; set; }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public short GetLastErrorCode()
        {
            // Reports the outcome of the last call: 0, one of the ErrorCodes values (100 to 104),
            // or a code the server sent in an snserror reply.
            return lastError;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public Device GetDevice(string uniqueID)
        {
            // Clearing the shadow first means that a failed lookup leaves Set with nothing to
            // compare against, so Set then reports InvalidDevice instead of diffing against an
            // older device.
            this.lastError = 0;
            this.deviceShadow = null;

            // Asks for the row whose uid equals the given ID, with cols=* so that every column
            // comes back and the shadow holds the full state.
            string url = @"http://" + this.snsServerName + "/SNS/request.php?filter=uid=" + EscapeValue(uniqueID) + "&cols=*";
            // GetSnsResponse returns null when the ping or the read fails, or when the reply is an
            // snserror, and the cast keeps that null.
            Device dev = (Device)GetSnsResponse(url, AnalyseResponseDevice);
            if (dev != null)
            {
                // When the reply carries no uid element, the requested ID is filled in so that the
                // UID comparison in Set can still match.
                if (string.IsNullOrEmpty(dev.UID))
                {
                    dev.UID = uniqueID;
                }

                // A clone is stored instead of the returned reference, so edits the caller makes
                // to dev show up as differences when Set runs.
                this.deviceShadow = dev.Clone() as Device;
            }

            return dev;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public bool Set(Device device)
        {
            // Set returns true when nothing changed or the server confirmed the update, and false
            // with lastError set otherwise.
            this.lastError = 0;

            // check params
            if (device == null || this.deviceShadow == null)
            {
                // Calling Set without a prior successful GetDevice is rejected here, because there
                // is no shadow to compare the device with.
                this.lastError = Convert.ToInt16(ErrorCodes.InvalidDevice);
                return false;
            }

            // The device must be the one GetDevice last fetched; a UID that differs from the
            // shadow's fails with InvalidDevice (102) and sends nothing.
            if (device.UID != deviceShadow.UID)
            {
                this.lastError = Convert.ToInt16(ErrorCodes.InvalidDevice);
                return false;
            }

            // check all parameters
            string sParams = string.Empty;

            // Each property is compared with the shadow and only changed values are appended as
            // "&key=value". For example, if only Name changed to "B C", sParams ends up as
            // "&name=B%20C".
            if (device.MacAddress != this.deviceShadow.MacAddress)
            {
                // EscapeValue sends an empty value for null or empty strings, whereas the fields
                // passed straight to Uri.EscapeDataString need a non-null string.
                sParams += "&mac=" + EscapeValue(device.MacAddress);
            }

            if (device.IpAdress != this.deviceShadow.IpAdress)
            {
                sParams += "&ip=" + EscapeValue(device.IpAdress);
            }

            if (device.Name != this.deviceShadow.Name)
            {
                sParams += "&name=" + Uri.EscapeDataString(device.Name);
            }

            if (device.LogicalName != this.deviceShadow.LogicalName)
            {
                sParams += "&logicalname=" + Uri.EscapeDataString(device.LogicalName);
            }

            if (device.DeviceType != this.deviceShadow.DeviceType)
            {
                // Enum-typed properties go out as their integer value, which matches how
                // SetDeviceParameter casts the number it reads back into the enum.
                sParams += "&device=" + ((int)device.DeviceType).ToString();
            }

            if (device.Description != this.deviceShadow.Description)
            {
                sParams += "&descr=" + Uri.EscapeDataString(device.Description);
            }

            if (device.Location != this.deviceShadow.Location)
            {
                sParams += "&loc=" + Uri.EscapeDataString(device.Location);
            }

            if (device.McType != this.deviceShadow.McType)
            {
                sParams += "&mctype=" + Uri.EscapeDataString(device.McType);
            }

            if (device.McClass != this.deviceShadow.McClass)
            {
                // Numeric properties are written with ToString and are not escaped, since a plain
                // number needs no escaping in a query string.
                sParams += "&mcclass=" + device.McClass.ToString();
            }

            if (device.Model != this.deviceShadow.Model)
            {
                sParams += "&bm=" + device.Model.ToString();
            }

            if (device.SerialNumber != this.deviceShadow.SerialNumber)
            {
                sParams += "&serial=" + device.SerialNumber.ToString();
            }

            if (device.McID != this.deviceShadow.McID)
            {
                sParams += "&mcid=" + Uri.EscapeDataString(device.McID);
            }

            if (device.ControllerId != this.deviceShadow.ControllerId)
            {
                sParams += "&controllerid=" + EscapeValue(device.ControllerId);
            }

            if (device.Skr2Active != this.deviceShadow.Skr2Active)
            {
                // Booleans are sent as Convert.ToInt16 of the flag, so true becomes "1" and false
                // becomes "0"; SetDeviceParameter reads these back with XmlConvert.ToBoolean,
                // which accepts both digits.
                sParams += "&skr=" + Convert.ToInt16(device.Skr2Active).ToString();
            }

            if (device.TimActive != this.deviceShadow.TimActive)
            {
                sParams += "&tim=" + Convert.ToInt16(device.TimActive).ToString();
            }

            if (device.VncActive != this.deviceShadow.VncActive)
            {
                sParams += "&vnc=" + Convert.ToInt16(device.VncActive).ToString();
            }

            if (device.UsbActive != this.deviceShadow.UsbActive)
            {
                sParams += "&usb=" + Convert.ToInt16(device.UsbActive).ToString();
            }

            if (device.OsVersion != this.deviceShadow.OsVersion)
            {
                sParams += "&os=" + EscapeValue(device.OsVersion);
            }

            if (device.HDImgVersion != this.deviceShadow.HDImgVersion)
            {
                sParams += "&hdimg=" + EscapeValue(device.HDImgVersion);
            }

            if (device.OnlineState != this.deviceShadow.OnlineState)
            {
                sParams += "&state=" + EscapeValue(device.OnlineState);
            }

            if (device.OnlineId != this.deviceShadow.OnlineId)
            {
                sParams += "&oid=" + device.OnlineId.ToString();
            }

            if (device.NeedleGauge != this.deviceShadow.NeedleGauge)
            {
                sParams += "&ng=" + EscapeValue(device.NeedleGauge);
            }

            if (device.NeedleHeadGauge != this.deviceShadow.NeedleHeadGauge)
            {
                sParams += "&nhg=" + EscapeValue(device.NeedleHeadGauge);
            }

            if (device.Group != this.deviceShadow.Group)
            {
                sParams += "&group=" + Uri.EscapeDataString(device.Group);
            }

            if (device.NaType != this.deviceShadow.NaType)
            {
                sParams += "&natype=" + ((int)device.NaType).ToString();
            }

            if (device.UserName != this.deviceShadow.UserName)
            {
                sParams += "&user=" + Uri.EscapeDataString(device.UserName);
            }

            if (device.Password != this.deviceShadow.Password)
            {
                // The password travels in the query string; MaskSecrets replaces whatever follows
                // "&pw=" with "***" before any URL is traced.
                sParams += "&pw=" + Uri.EscapeDataString(device.Password);
            }

            if (device.RoomCoordinates != this.deviceShadow.RoomCoordinates)
            {
                sParams += "&roomcoord=" + Uri.EscapeDataString(device.RoomCoordinates);
            }

            if (device.ConfigData != this.deviceShadow.ConfigData)
            {
                sParams += "&confdata=" + Uri.EscapeDataString(device.ConfigData);
            }

            if (device.PatData != this.deviceShadow.PatData)
            {
                sParams += "&patdata=" + Uri.EscapeDataString(device.PatData);
            }

            // System Parameters
            if (device.CouplingWidth != this.deviceShadow.CouplingWidth)
            {
                // Machine system parameters follow, handled in the same way: each is compared on
                // its own against the shadow and appended only when it differs.
                sParams += "&cw=" + device.CouplingWidth.ToString();
            }

            // Both clamp-cut sides share the single key cc as "left-right", so a change on either
            // side resends both. For example, left "3" and right "5" are sent as cc=3-5, and the
            // "cc" case in SetDeviceParameter splits that value on '-' again.
            if (device.ClampCutLeft != this.deviceShadow.ClampCutLeft || device.ClampCutRight != this.deviceShadow.ClampCutRight)
            {
                sParams += "&cc=" + EscapeValue(device.ClampCutLeft) + "-" + EscapeValue(device.ClampCutRight);
            }

            if (device.YarnCarrierDrive != this.deviceShadow.YarnCarrierDrive)
            {
                sParams += "&ycd=" + ((int)device.YarnCarrierDrive).ToString();
            }

            if (device.SystemConfig1 != this.deviceShadow.SystemConfig1)
            {
                sParams += "&sysconf1=" + ((int)device.SystemConfig1).ToString();
            }

            if (device.SystemConfig2 != this.deviceShadow.SystemConfig2)
            {
                sParams += "&sysconf2=" + ((int)device.SystemConfig2).ToString();
            }

            if (device.SystemConfig3 != this.deviceShadow.SystemConfig3)
            {
                sParams += "&sysconf3=" + ((int)device.SystemConfig3).ToString();
            }

            if (device.SystemConfig4 != this.deviceShadow.SystemConfig4)
            {
                sParams += "&sysconf4=" + ((int)device.SystemConfig4).ToString();
            }

            if (device.SystemConfig5 != this.deviceShadow.SystemConfig5)
            {
                sParams += "&sysconf5=" + ((int)device.SystemConfig5).ToString();
            }

            if (device.SystemConfig6 != this.deviceShadow.SystemConfig6)
            {
                sParams += "&sysconf6=" + ((int)device.SystemConfig6).ToString();
            }

            if (device.AuxTakeDown != this.deviceShadow.AuxTakeDown)
            {
                sParams += "&auxtd=" + Convert.ToInt16(device.AuxTakeDown).ToString();
            }

            if (device.BandTakeDown != this.deviceShadow.BandTakeDown)
            {
                sParams += "&bandtd=" + Convert.ToInt16(device.BandTakeDown).ToString();
            }

            if (device.FournisseurLeft != this.deviceShadow.FournisseurLeft)
            {
                sParams += "&fournl=" + ((int)device.FournisseurLeft).ToString();
            }

            if (device.FournisseurRight != this.deviceShadow.FournisseurRight)
            {
                sParams += "&fournr=" + ((int)device.FournisseurRight).ToString();
            }

            if (device.YlcLeft != this.deviceShadow.YlcLeft)
            {
                sParams += "&ylcl=" + ((int)device.YlcLeft).ToString();
            }

            if (device.YlcRight != this.deviceShadow.YlcRight)
            {
                sParams += "&ylcr=" + ((int)device.YlcRight).ToString();
            }

            if (device.YarnCarrierTracks != this.deviceShadow.YarnCarrierTracks)
            {
                sParams += "&yct=" + device.YarnCarrierTracks.ToString();
            }

            if (device.YarnCarriersPerTrack != this.deviceShadow.YarnCarriersPerTrack)
            {
                sParams += "&ycpt=" + device.YarnCarriersPerTrack.ToString();
            }

            // Nothing differs from the shadow, so no request is made and the call counts as a
            // success.
            if (sParams.Length == 0)
            {
                return true;
            }

            // some parameters changed, so send them
            string url = @"http://" + this.snsServerName + "/SNS/register.php?uid=" + EscapeValue(device.UID) + sParams;
            // The shadow is refreshed only after the server confirms the update; after a failure
            // the next Set compares against the old state again and resends the same fields.
            if (GetSnsResponseSet(url))
            {
                this.deviceShadow = device.Clone() as Device;
                return true;
            }
            else
            {
                return false;
            }
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public bool SetDeviceYCData(string uniqueID, string[] aSTR_YCData)
        {
            // Each input entry has the form "carrier##type##yarn1##yarn2##yarn3", the same shape
            // GetDeviceYCData returns, and every entry becomes five comma-separated fields in one
            // flat list.
            string sParams = string.Empty;
            foreach (string s in aSTR_YCData)
            {
                // Split always returns at least one element, so even an empty entry contributes
                // five empty fields and the group-of-five layout is kept.
                string[] split = s.Split("##");
                if (split.Length > 0)
                {
                    // separate params by commata
                    if (sParams.Length > 0)
                    {
                        sParams += ",";
                    }

                    // Missing trailing parts still get their commas. For example, "K2##B" becomes
                    // "K2,B,,," and "K1##A##Stahl##Gummi##-" becomes "K1,A,Stahl,Gummi,-", and the
                    // two joined give "K1,A,Stahl,Gummi,-,K2,B,,,".
                    sParams += split[0]; // yarn carrier name
                    sParams += ",";
                    if (split.Length >= 2)
                    {
                        sParams += split[1]; // yarn carrier type
                    }

                    sParams += ",";
                    if (split.Length >= 3)
                    {
                        sParams += split[2]; // yarn1 name 
                    }

                    sParams += ",";
                    if (split.Length >= 4)
                    {
                        sParams += split[3]; // yarn2 name
                    }

                    sParams += ",";
                    if (split.Length >= 5)
                    {
                        sParams += split[4]; // yarn3 name
                    }
                }
            }


            // An empty input array yields an empty sParams, and the method returns false without
            // sending a request. Otherwise the whole comma list is escaped as a single yc value.
            if (sParams.Length > 0)
            {
                string url = @"http://" + this.snsServerName + "/SNS/register.php?uid=" + EscapeValue(uniqueID) + "&yc=" + EscapeValue(sParams);
                return GetSnsResponseSet(url);
            }

            return false;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public string[] GetDeviceYCData(string uniqueID, string yarnCarrier)
        {
            // Without a carrier name the reply covers all carriers of the device; with one, the yc
            // parameter restricts the reply to that carrier.
            string url = @"http://" + this.snsServerName + "/SNS/requestyc.php?uid=" + EscapeValue(uniqueID);
            if (yarnCarrier != null && yarnCarrier.Length > 0)
            {
                url += "&yc=" + EscapeValue(yarnCarrier);
            }

            // Each string in the result has the form "carrier##type##yarn1##yarn2##yarn3" built by
            // AnalyseResponseYCData; the result is null on any failure.
            return (string[])GetSnsResponse(url, AnalyseResponseYCData);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public bool SetEvpInfo(string uniqueID, List<EvpInfo> evpInfo)
        {
            // Every entry adds three '~'-separated pairs,
            // "type=Name~id=IdentNumber~expir=ExpirationDate~", so consecutive entries run on in
            // one sequence that is read in groups of three pairs.
            string sParams = string.Empty;

            foreach (EvpInfo evp in evpInfo)
            {
                sParams += "type=";
                sParams += evp.Name;
                sParams += "~";
                sParams += "id=";
                sParams += evp.IdentNumber;
                sParams += "~";
                sParams += "expir=";
                sParams += evp.ExpirationDate;
                sParams += "~";
            }

            // An empty list builds nothing and returns false without a request.
            if (sParams.Length > 0)
            {
                // cut off the "~" of the last evp
                sParams = sParams.TrimEnd(new char[] { '~' });

                // For one entry the unescaped value is "type=X~id=7~expir=D"; the whole string is
                // percent-escaped so that its '=' characters do not break the outer query.
                string url = @"http://" + this.snsServerName + "/SNS/register.php?uid=" + EscapeValue(uniqueID) + Access.EvpInfoTag + Uri.EscapeDataString(sParams);
                return GetSnsResponseSet(url);
            }

            return false;
        }

        // ------------------------------------------------
        //
        // ------------------------------------------------
        public bool SetValue(string uniqueID, DeviceParameter aDevParam, string value)
        {
            // The enum member name is used directly as the query key, so it must match the key the
            // server expects. The value goes through EscapeValue, which sends an empty value for
            // null or an empty string.
            string url = @"http://" + this.snsServerName + "/SNS/register.php?uid=" + EscapeValue(uniqueID)
                       + "&" + aDevParam.ToString()
                       + "=" + EscapeValue(value);

            return GetSnsResponseSet(url);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public Device[] GetDevices(string filter, DeviceParameter[] aDevParams)
        {
            // Passing an empty string tells the private overload to leave out the single
            // parameter.
            return GetDevices(filter, aDevParams, string.Empty);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public Device[] GetDevices(string filter, DeviceParameter[] aDevParams, DeviceParameter singleParam)
        {
            // The enum name becomes the value of the single query parameter.
            return GetDevices(filter, aDevParams, singleParam.ToString());
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public string GetFilterDeviceType(DeviceType ecDeviceType, bool bMatch)
        {
            // Builds a filter term that CheckFilter accepts, because the key is the name of
            // DeviceParameter.device. For example, a type whose value is 3 gives "device=3" when
            // matching and "device!=3" otherwise.
            if (bMatch)
            {
                return DeviceParameter.device.ToString() + "=" + ((int)ecDeviceType).ToString();
            }
            else
            {
                return DeviceParameter.device.ToString() + "!=" + ((int)ecDeviceType).ToString();
            }
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public List<string> GetGroups()
        {
            // Asks for the list of group values; the result is null on failure and a list,
            // possibly empty, on success.
            string url = @"http://" + this.snsServerName + "/SNS/requestlist.php?list=" + DeviceParameter.group.ToString();
            return GetSnsResponseGroups(url);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public bool DeleteDevice(string uniqueID)
        {
            // Removal by UID; the result is true only when the server answers with snssuccess.
            string url = @"http://" + this.snsServerName + "/SNS/delete.php?uid=" + EscapeValue(uniqueID);
            return GetSnsResponseSet(url);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        public bool SetDeviceEvent(string uniqueID, DeviceEvent deviceEvent)
        {
            // Sends the numeric value of the event, for example event=1 for MachineReady.
            string url = @"http://" + this.snsServerName + "/SNS/event.php?uid=" + EscapeValue(uniqueID) + "&event=" + ((int)deviceEvent).ToString();
            return GetSnsResponseSet(url);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private Device AnalyseResponseDevice(XmlNode root)
        {
            // A valid reply is an snsdata root with exactly one attribute. When that attribute is
            // "1" and the first child is named data, the device is filled from it; otherwise a
            // blank Device is still returned.
            Device dev = null;

            if (root != null)
            {
                this.TraceNode(root);

                // A reply with any other root name, or an unexpected attribute count, falls
                // through and returns null without setting lastError.
                if (root.Name == "snsdata" && root.Attributes.Count == 1)
                {
                    dev = new Device();

                    // When the attribute is not "1", the new Device is returned without any fields
                    // filled in.
                    if (root.Attributes[0].InnerXml == "1")
                    {
                        // FirstChild is read without a null check; an snsdata root with no
                        // children throws here, and GetSnsResponse then records XmlReadFailed.
                        if (root.FirstChild.Name == "data")
                        {
                            SetDeviceParameter(root.FirstChild, dev);
                        }
                    }
                }
                else if (root.Name == "snserror" && root.Attributes.Count == 1)
                {
                    // The server's error code is stored in lastError, and null tells the caller
                    // that no device was found.
                    HandleResponseError(root);
                    return null;
                }
            }

            return dev;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private Device[] AnalyseResponseDevices(XmlNode root)
        {
            // Returns one Device per child of an snsdata root. Unlike AnalyseResponseDevice, the
            // attribute value is not checked, and a root with no children gives an empty array
            // instead of null.
            Device[] dev = null;

            if (root != null)
            {
                this.TraceNode(root);

                if (root.Name == "snsdata" && root.Attributes.Count == 1)
                {
                    List<Device> lDevs = new List<Device>();

                    // Every child node is treated as a device row, and each column inside it is
                    // mapped by SetDeviceParameter.
                    for (int i = 0; i < root.ChildNodes.Count; i++)
                    {
                        Device device = new Device();
                        SetDeviceParameter(root.ChildNodes[i], device);
                        lDevs.Add(device);
                    }

                    dev = lDevs.ToArray();
                }
                else if (root.Name == "snserror" && root.Attributes.Count == 1)
                {
                    // An snserror root records the server code and returns null, the same result
                    // as a failed request, so callers tell the two apart only through
                    // GetLastErrorCode.
                    HandleResponseError(root);
                    return null;
                }
            }

            return dev;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private object AnalyseResponseSet(XmlNode root)
        {
            // Returns a boxed bool and never null, so GetSnsResponseSet sees null only when the
            // request itself failed.
            bool success = false;

            if (root != null)
            {
                TraceNode(root);

                // Success requires an snssuccess root with no attributes; any other reply,
                // including an unknown one, counts as failure.
                if (root.Name == "snssuccess" && root.Attributes.Count == 0)
                {
                    success = true;
                }
                else if (root.Name == "snserror" && root.Attributes.Count == 1)
                {
                    HandleResponseError(root);
                }
            }

            return success;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private List<string> AnalyseResponseGroups(XmlNode root)
        {
            // Gathers group names from an snsdata reply, where each child row may contain
            // grouptitle elements.
            List<string> groups = null;

            if (root != null)
            {
                this.TraceNode(root);

                if (root.Name == "snsdata" && root.Attributes.Count == 1)
                {
                    groups = new List<string>();

                    // Only the grandchildren named grouptitle are taken; rows without one add
                    // nothing, and a row with several adds each of them in document order.
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            if (child.Name == "grouptitle")
                            {
                                groups.Add(child.InnerXml);
                            }
                        }
                    }
                }
                else if (root.Name == "snserror" && root.Attributes.Count == 1)
                {
                    HandleResponseError(root);
                    return null;
                }
            }

            return groups;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private object AnalyseResponseYCData(XmlNode root)
        {
            // Turns each child of an snsdata root into one string
            // "carrier##type##yarn1##yarn2##yarn3", which is the input format SetDeviceYCData
            // expects.
            string[] sYCData = null;

            if (root != null)
            {
                TraceNode(root);

                if (root.Name == "snsdata" && root.Attributes.Count == 1)
                {
                    List<string> linesData = new List<string>();

                    // e.q. SCII
                    foreach (XmlNode machine in root.ChildNodes)
                    {
                        // initialize yarn carrier, -type, yarn1, yarn2, yarn3
                        string[] sYC = new string[5];

                        // e.q. K1,A,Stahl,Gummi,-
                        foreach (XmlNode aYC in machine.ChildNodes)
                        {
                            // Slot 0 holds the bare carrier name, and every later slot carries its
                            // own "##" prefix, so joining the five slots yields the separators
                            // without extra logic.
                            if (aYC.Name == "yc")
                            {
                                sYC[0] = aYC.InnerXml;
                            }
                            else if (aYC.Name == "yctype")
                            {
                                // A reply without a yctype element leaves slot 1 null, and string
                                // concatenation treats that as empty, so the separator for that
                                // slot is simply missing.
                                sYC[1] = "##" + aYC.InnerXml;
                            }
                            else if (aYC.Name == "yarn1")
                            {
                                // An empty yarn is written as "-" so that the slot still shows up
                                // as a field. For example, yc K1, yctype A, yarn1 Stahl, yarn2
                                // Gummi and an empty yarn3 give "K1##A##Stahl##Gummi##-".
                                if (string.IsNullOrEmpty(aYC.InnerXml))
                                {
                                    sYC[2] = "##-";
                                }
                                else
                                {
                                    sYC[2] = "##" + aYC.InnerXml;
                                }
                            }
                            else if (aYC.Name == "yarn2")
                            {
                                if (string.IsNullOrEmpty(aYC.InnerXml))
                                {
                                    sYC[3] = "##-";
                                }
                                else
                                {
                                    sYC[3] = "##" + aYC.InnerXml;
                                }
                            }
                            else if (aYC.Name == "yarn3")
                            {
                                if (string.IsNullOrEmpty(aYC.InnerXml))
                                {
                                    sYC[4] = "##-";
                                }
                                else
                                {
                                    sYC[4] = "##" + aYC.InnerXml;
                                }
                            }
                        }

                        // One line per child node, in reply order; later elements of the same name
                        // overwrite earlier ones inside a row.
                        linesData.Add(sYC[0] + sYC[1] + sYC[2] + sYC[3] + sYC[4]);
                    }

                    sYCData = linesData.ToArray();
                }
                else if (root.Name == "snserror" && root.Attributes.Count == 1)
                {
                    HandleResponseError(root);
                    return null;
                }
            }

            return sYCData;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private void TraceNode(XmlNode node)
        {
            // Node dumps are written only when TraceEnabled is set, and always through MaskSecrets
            // so that pw contents are hidden.
            if (node != null)
            {
                if (this.TraceEnabled)
                {
                    node.CloneNode(true);

                    // OuterXml includes the element itself, so the trace shows the full reply
                    // exactly as received apart from the masked password.
                    Trace.WriteLine(MaskSecrets(node.OuterXml));
                }
            }
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private static string MaskSecrets(string text)
        {
            // Null or empty input is returned unchanged, which saves the regex calls.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // The first pattern covers URLs: "uid=7&pw=abc&user=x" becomes "uid=7&pw=***&user=x",
            // because the match stops at the next '&'. The second pattern covers XML:
            // "<pw>abc</pw>" becomes "<pw>***</pw>".
            text = Regex.Replace(text, "(&pw=)[^&]*", "$1***");
            text = Regex.Replace(text, "(<pw>)[^<]*(</pw>)", "$1***$2");
            return text;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private static string EscapeValue(string value)
        {
            // Null and empty values both become an empty query value, and anything else is
            // percent-encoded, so "a b" becomes "a%20b".
            return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private void HandleResponseError(XmlNode node)
        {
            // The server's code comes from the first attribute of the snserror element. A
            // non-numeric value makes Convert.ToInt16 throw, and GetSnsResponse then records
            // XmlReadFailed instead.
            this.lastError = Convert.ToInt16(node.Attributes[0].InnerXml);

            // This summary line is written whether or not tracing is on; only the full node dump
            // below depends on TraceEnabled.
            Trace.WriteLine("snserror " + node.Attributes[0].InnerXml + ": " + node.InnerXml);

            this.TraceNode(node);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private bool CheckServer()
        {
            // Sends a version request before every real request. Any exception while opening the
            // reader, or while loading the reply when tracing is on, turns into PingFailed (100)
            // and a false result.
            bool bRslt = true;

            XmlReader reader = null;

            // ****************** ping link ****************************
            try
            {
                string url = @"http://" + this.snsServerName + "/SNS/request.php?ver=snsver";

                if (this.TraceEnabled)
                {
                    Trace.WriteLine("SNS Send: " + url);
                }

                // When tracing is off, the reply is never loaded; only creating the reader has to
                // succeed.
                reader = XmlReader.Create(url);

                // With tracing on, the version reply is parsed so that it can be dumped, and a
                // malformed reply also counts as a failed ping.
                if (this.TraceEnabled)
                {
                    XmlDocument xmlDoc = new();
                    xmlDoc.Load(reader);

                    this.TraceNode(xmlDoc.DocumentElement);
                }
            }
            catch (Exception e)
            {
                // The exception is caught and logged here, so no exception from the ping ever
                // reaches the caller of GetSnsResponse.
                this.lastError = Convert.ToInt16(Access.ErrorCodes.PingFailed);

                Trace.WriteLine("SNS Access: CheckServer(" + this.snsServerName + ") failed");
                Trace.WriteLine(e.Message);
                if (e.InnerException != null)
                {
                    Trace.WriteLine(e.InnerException);
                }

                bRslt = false;
            }

            // The reader is closed on both the success path and the failure path, because the
            // catch block does not return.
            if (reader != null)
            {
                reader.Close();
            }

            return bRslt;
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private bool GetSnsResponseSet(string url)
        {
            // A null result means the ping or the read failed, and this is reported as false; the
            // reason is in lastError.
            object result = GetSnsResponse(url, AnalyseResponseSet);
            if (result == null)
            {
                return false;
            }
            else
            {
                return (bool)result;
            }
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private List<string> GetSnsResponseGroups(string url)
        {
            // Passes on null for a failed request or an snserror reply, and the list otherwise.
            object result = GetSnsResponse(url, AnalyseResponseGroups);
            if (result == null)
            {
                return null;
            }
            else
            {
                return (List<string>)result;
            }
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private object GetSnsResponse(string url, Func<XmlNode, object> analyseFunction)
        {
            // The reset happens before the ping, so any code set during this call, by CheckServer,
            // by the read or by HandleResponseError inside the analyser, is the one
            // GetLastErrorCode reports afterwards.
            this.lastError = 0;

            // When the ping fails, no second request is made and lastError keeps PingFailed.
            if (this.CheckServer() == false)
            {
                return null;
            }

            // ****************** read xml *****************************
            XmlReader reader = null;
            object returnVal = null;

            try
            {
                if (this.TraceEnabled)
                {
                    // URLs can carry a password from Set, so they are traced only after masking.
                    Trace.WriteLine("SNS Send: " + MaskSecrets(url));
                }

                // A second, separate request fetches the actual reply; the ping result is not
                // reused.
                reader = XmlReader.Create(url);

                XmlNode root = null;
                XmlDocument xmlDoc = new();
                // Loading the whole document before analysis means a truncated or malformed reply
                // fails here as XmlReadFailed, before any analyser runs.
                xmlDoc.Load(reader);
                root = xmlDoc.DocumentElement;

                // The analyser decides the shape of the result. Exceptions it throws, such as a
                // bad number in SetDeviceParameter, land in the catch below as XmlReadFailed.
                returnVal = analyseFunction(root);
            }
            catch (Exception e)
            {
                // This overwrites any server code HandleResponseError may already have stored, so
                // a reply that fails during analysis always reports 101.
                this.lastError = Convert.ToInt16(Access.ErrorCodes.XmlReadFailed);

                Trace.WriteLine("SNS Access: GetSnsResponse() failed");
                Trace.WriteLine(e.Message);
                if (e.InnerException != null)
                {
                    Trace.WriteLine(e.InnerException);
                }
            }

            // The reader is closed whether or not the read succeeded; returnVal stays null after
            // any exception.
            if (reader != null)
            {
                reader.Close();
            }

            return returnVal;

        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private void SetDeviceParameter(XmlNode deviceNode, Device device)
        {
            // Maps each child element of a device row onto the matching Device property by element
            // name. Unknown names are ignored, and properties with no element in the reply keep
            // whatever value the Device already had.
            foreach (XmlNode devParam in deviceNode)
            {
                string sVal;

                switch (devParam.Name)
                {
                    case "uid":
                        {
                            device.UID = devParam.InnerXml;
                        }
                        break;

                    case "mac":
                        {
                            device.MacAddress = devParam.InnerXml;
                        }
                        break;

                    case "name":
                        {
                            device.Name = devParam.InnerXml;
                        }
                        break;

                    case "logicalname":
                        {
                            device.LogicalName = devParam.InnerXml;
                        }
                        break;

                    case "ip":
                        {
                            device.IpAdress = devParam.InnerXml;
                        }
                        break;

                    case "device":
                        {
                            // Numeric and flag columns are parsed with XmlConvert, so a
                            // non-numeric value throws and the whole request ends as
                            // XmlReadFailed. An empty element instead gives a fixed default, here
                            // NoDeviceType.
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.DeviceType = (DeviceType)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.DeviceType = DeviceType.NoDeviceType;
                            }
                        }
                        break;

                    case "descr":
                        {
                            device.Description = devParam.InnerXml;
                        }
                        break;

                    case "loc":
                        {
                            device.Location = devParam.InnerXml;
                        }
                        break;

                    case "state":
                        {
                            device.OnlineState = devParam.InnerXml;
                        }
                        break;

                    case "mctype":
                        {
                            device.McType = devParam.InnerXml;
                        }
                        break;

                    case "mcclass":
                        {
                            // An empty mcclass becomes -1; the same -1 default is used for bm,
                            // serial, cw, yct and ycpt, while oid falls back to 0.
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.McClass = XmlConvert.ToInt16(sVal);
                            }
                            else
                            {
                                device.McClass = -1;
                            }
                        }
                        break;

                    case "bm":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.Model = XmlConvert.ToInt16(sVal);
                            }
                            else
                            {
                                device.Model = -1;
                            }
                        }
                        break;

                    case "serial":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.SerialNumber = XmlConvert.ToInt32(sVal);
                            }
                            else
                            {
                                device.SerialNumber = -1;
                            }
                        }
                        break;

                    case "mcid":
                        {
                            device.McID = devParam.InnerXml;
                        }
                        break;

                    case "controllerid":
                        {
                            device.ControllerId = devParam.InnerXml;
                        }
                        break;

                    case "skr":
                        {
                            // Flags accept the XmlConvert boolean forms "true", "false", "1" and
                            // "0", so the 1 and 0 that Set sends read back correctly; an empty
                            // element means false.
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.Skr2Active = XmlConvert.ToBoolean(sVal);
                            }
                            else
                            {
                                device.Skr2Active = false;
                            }
                        }
                        break;

                    case "tim":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.TimActive = XmlConvert.ToBoolean(sVal);
                            }
                            else
                            {
                                device.TimActive = false;
                            }
                        }
                        break;

                    case "vnc":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.VncActive = XmlConvert.ToBoolean(sVal);
                            }
                            else
                            {
                                device.VncActive = false;
                            }
                        }
                        break;

                    case "usb":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.UsbActive = XmlConvert.ToBoolean(sVal);
                            }
                            else
                            {
                                device.UsbActive = false;
                            }
                        }
                        break;

                    case "os":
                        {
                            device.OsVersion = devParam.InnerXml;
                        }
                        break;

                    case "hdimg":
                        {
                            device.HDImgVersion = devParam.InnerXml;
                        }
                        break;

                    case "oid":
                        {
                            // Unlike the other counts, an empty oid defaults to 0, not -1.
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.OnlineId = XmlConvert.ToInt32(sVal);
                            }
                            else
                            {
                                device.OnlineId = 0;
                            }
                        }
                        break;

                    case "ng":
                        {
                            device.NeedleGauge = devParam.InnerXml;
                        }
                        break;

                    case "nhg":
                        {
                            device.NeedleHeadGauge = devParam.InnerXml;
                        }
                        break;

                    case "group":
                        {
                            device.Group = devParam.InnerXml;
                        }
                        break;

                    case "natype":
                        {
                            // An empty natype falls back to NetworkAccessType.File, not to a None
                            // value like the other enums.
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.NaType = (NetworkAccessType)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.NaType = NetworkAccessType.File;
                            }
                        }
                        break;

                    case "user":
                        {
                            device.UserName = devParam.InnerXml;
                        }
                        break;

                    case "pw":
                        {
                            device.Password = devParam.InnerXml;
                        }
                        break;

                    case "roomcoord":
                        {
                            device.RoomCoordinates = devParam.InnerXml;
                        }
                        break;

                    case "confdata":
                        {
                            device.ConfigData = devParam.InnerXml;
                        }
                        break;

                    case "patdata":
                        {
                            device.PatData = devParam.InnerXml;
                        }
                        break;

                    case "cw":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.CouplingWidth = XmlConvert.ToInt16(sVal);
                            }
                            else
                            {
                                device.CouplingWidth = -1;
                            }
                        }
                        break;

                    case "cc":
                        {
                            // Reverses the "left-right" encoding used by Set. For example, "3-5"
                            // gives left "3" and right "5", and "3" alone gives left "3" with an
                            // empty right.
                            string[] args = devParam.InnerXml.Split('-');

                            if (args.Length > 0)
                            {
                                device.ClampCutLeft = args[0];
                            }
                            else
                            {
                                device.ClampCutLeft = string.Empty;
                            }

                            if (args.Length > 1)
                            {
                                device.ClampCutRight = args[1];
                            }
                            else
                            {
                                device.ClampCutRight = string.Empty;
                            }
                        }
                        break;

                    case "ycd":
                        {
                            // An empty ycd falls back to NoType; the sysconf, fourn and ylc
                            // columns below follow the same pattern with their own None value.
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.YarnCarrierDrive = (YarnCarrierDriveType)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.YarnCarrierDrive = YarnCarrierDriveType.NoType;
                            }
                        }
                        break;

                    case "sysconf1":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.SystemConfig1 = (KnitSystemConfig)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.SystemConfig1 = KnitSystemConfig.None;
                            }
                        }
                        break;

                    case "sysconf2":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.SystemConfig2 = (KnitSystemConfig)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.SystemConfig2 = KnitSystemConfig.None;
                            }
                        }
                        break;

                    case "sysconf3":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.SystemConfig3 = (KnitSystemConfig)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.SystemConfig3 = KnitSystemConfig.None;
                            }
                        }
                        break;

                    case "sysconf4":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.SystemConfig4 = (KnitSystemConfig)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.SystemConfig4 = KnitSystemConfig.None;
                            }
                        }
                        break;

                    case "sysconf5":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.SystemConfig5 = (KnitSystemConfig)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.SystemConfig5 = KnitSystemConfig.None;
                            }
                        }
                        break;

                    case "sysconf6":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.SystemConfig6 = (KnitSystemConfig)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.SystemConfig6 = KnitSystemConfig.None;
                            }
                        }
                        break;

                    case "auxtd":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.AuxTakeDown = XmlConvert.ToBoolean(sVal);
                            }
                            else
                            {
                                device.AuxTakeDown = false;
                            }
                        }
                        break;

                    case "bandtd":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.BandTakeDown = XmlConvert.ToBoolean(sVal);
                            }
                            else
                            {
                                device.BandTakeDown = false;
                            }
                        }
                        break;

                    case "fournl":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.FournisseurLeft = (FournisseurType)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.FournisseurLeft = FournisseurType.None;
                            }
                        }
                        break;

                    case "fournr":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.FournisseurRight = (FournisseurType)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.FournisseurRight = FournisseurType.None;
                            }
                        }
                        break;

                    case "ylcl":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.YlcLeft = (YlcType)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.YlcLeft = YlcType.None;
                            }
                        }
                        break;

                    case "ylcr":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.YlcRight = (YlcType)XmlConvert.ToUInt16(sVal);
                            }
                            else
                            {
                                device.YlcRight = YlcType.None;
                            }
                        }
                        break;

                    case "yct":
                        {
                            // The number of yarn carrier tracks; an empty value becomes -1, as for
                            // the other counts.
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.YarnCarrierTracks = XmlConvert.ToInt16(sVal);
                            }
                            else
                            {
                                device.YarnCarrierTracks = -1;
                            }
                        }
                        break;

                    case "ycpt":
                        {
                            sVal = devParam.InnerXml;

                            if (sVal != null && sVal != string.Empty)
                            {
                                device.YarnCarriersPerTrack = XmlConvert.ToInt16(sVal);
                            }
                            else
                            {
                                device.YarnCarriersPerTrack = -1;
                            }
                        }
                        break;
                }
            }
        }


        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private Device[] GetDevices(string filter, DeviceParameter[] aDevParams, string singleParam)
        {
            // Validates and rewrites the filter, builds the cols list, and returns null with
            // InvalidFilter (103) or InvalidParams (104) before any request when the input is
            // rejected.
            string sParams = string.Empty;
            this.lastError = 0;

            // CheckFilter takes the filter by ref because it also replaces && and || with the
            // tokens the URL carries.
            if (this.CheckFilter(ref filter) == false)
            {
                this.lastError = Convert.ToInt16(ErrorCodes.InvalidFilter);
                return null;
            }

            string url;
            // A null parameter array asks for all columns with "*", while an empty array counts as
            // a caller error.
            if (aDevParams == null)
            {
                sParams = "*";
            }
            else
            {
                if (aDevParams.Length == 0)
                {
                    this.lastError = Convert.ToInt16(ErrorCodes.InvalidParams);
                    return null;
                }

                // The names are joined with commas. For example, [name, ip] becomes "name,ip" once
                // TrimEnd removes the trailing comma.
                foreach (DeviceParameter devParam in aDevParams)
                {
                    sParams += devParam.ToString();
                    sParams += ",";
                }

                sParams = sParams.TrimEnd(',');
            }
            
            // A reference comparison is enough here, because only the public overload that passes
            // string.Empty leaves the single parameter out.
            if (singleParam == string.Empty)
            {
                // The rewritten filter is escaped as one value, so "device=3&&group=A", already
                // turned into "device=3/AND/group=A", reaches the server percent-encoded and
                // cannot split the outer query.
                url = @"http://" + this.snsServerName + "/SNS/request.php?filter=" + EscapeValue(filter) + "&cols=" + sParams;
            }
            else
            {
                url = @"http://" + this.snsServerName + "/SNS/request.php?filter=" + EscapeValue(filter) + "&cols=" + sParams + "&single=" + singleParam;
            }

            // The result is null on any failure and an empty array when the filter matched
            // nothing.
            return (Device[])GetSnsResponse(url, AnalyseResponseDevices);
        }

        // ----------------------------------------------------------------
        //
        // ----------------------------------------------------------------
        private bool CheckFilter(ref string filter)
        {
            // Holds the full text of each expression seen so far, which is what the duplicate
            // check compares against.
            List<string> usedParam = new();

            // wrong param
            if (filter.Length == 0)
            {
                return false;
            }

            // wrong combination
            if (filter.EndsWith("&&") || filter.EndsWith("||"))
            {
                // A trailing operator would leave an empty last expression, so it is rejected
                // early.
                return false;
            }

            // Select all
            if (filter == "*")
            {
                // "*" is accepted as it is and needs no rewrite, since it contains no && or ||.
                return true;
            }

            string[] delimiter1 = { "&&", "||" };
            // The filter is split into expressions on both && and ||, and the operators themselves
            // are dropped because only the expressions are checked.
            string[] filterSet = filter.Split(delimiter1, StringSplitOptions.None);
            string[] delimiter2 = { "=", "!=" };

            foreach (string expression in filterSet)
            {
                // The split is limited to two parts at the first operator. For example,
                // "device!=3" gives ["device", "3"], and "device" with no operator gives one part
                // and fails.
                string[] operation = expression.Split(delimiter2, 2, StringSplitOptions.None);

                // wrong count of operator
                if (operation.Length != 2)
                {
                    return false;
                }

                // wrong param
                if (!deviceParams.Contains(operation[0]))
                {
                    // The key must be the exact name of a DeviceParameter member; case and spacing
                    // must match.
                    return false;
                }

                // filterparam duplicate
                if (usedParam.Contains(expression))
                {
                    // Duplicates are detected on the whole expression, so "device=1&&device=1" is
                    // rejected while "device=1&&device=2" passes.
                    return false;
                }

                usedParam.Add(expression);
            }

            // replace symbols, because url no Symbol with AND or OR
            filter = filter.Replace("&&", "/AND/");
            // Both replacements run only after validation, so "device=3&&group=A" leaves as
            // "device=3/AND/group=A" and a || becomes "/OR/".
            filter = filter.Replace("||", "/OR/");
            return true;
        }
    }
}
