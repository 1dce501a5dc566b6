/*
 * Fetches text from a URL and unwraps it from an envelope of the form "[ET-yyyyMMdd]payload[-ET]",
 * keeping the payload and its stamp date. The public constructor first tries ProxyHelper and falls
 * back to a direct POST, blocking until a reply arrives. Only if no error is recorded is the text
 * trimmed and passed to Extract, which fills DataReceived and DateOfReceived. Callers then read
 * ErrorPending and ErrorMessage to learn whether the fetch or the unwrapping failed.
 */
using System;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections.Generic;

namespace renlaVio.Common.Http
{
    public class DataStream
    {
        public bool IgnoreSentinelNotFound = true; // used in Extract only
        public bool TrimWhitespace = true;

        /// <summary>
        /// Group 1 captures the eight-digit stamp and group 2 the payload. Without
        /// RegexOptions.Singleline, ".*" does not cross a newline, so a payload with line breaks
        /// does not match.
        /// </summary>
        static readonly Regex m_sRegex;
        static char[] m_saTrimChars;
        string m_strError;
        string m_strReceiveData;
        DateTime m_DateTimeOfReceiveData;

        static DataStream()
        {
            List<char> cl = new List<char>();

            // Code points 0 through 32 give 33 trim characters: every control character below 32
            // plus the space.
            for (int i = 0; i <= 32; ++i)
            {
                cl.Add((char)i);
            }
            m_saTrimChars = cl.ToArray();

            try
            {
                m_sRegex = new Regex(@"\[ET-(\d{4}\d{2}\d{2})\](.*)\[-ET\]", RegexOptions.Compiled);
            }
            catch (ArgumentException)
            {
                // ok if malformed
            }
        }

        public DataStream(string url)
        {
            Clear();

            string dataReceived = "";

            bool success = false;
            try
            {
                // Whether the proxy call returns false or throws, the direct request below is
                // tried.
                success = ProxyHelper.Instance.SendRequest(url, string.Empty, out dataReceived);
            }
            catch (Exception e)
            {
                this.m_strError = e.Message;
            }

            if (!success)
            {
                // Drops any message left by a proxy exception, so only errors from the direct
                // request count.
                this.m_strError = String.Empty;

                // Blocks here until the callback signals, so dataReceived and m_strError are set
                // before they are read.
                AutoResetEvent readReadyEvent = new AutoResetEvent(false);
                HttpWebRequest hWebRequest = (HttpWebRequest)(HttpWebRequest.Create(url));
                hWebRequest.Method = "POST";
                hWebRequest.BeginGetResponse(delegate(IAsyncResult r)
                {
                    try
                    {
                        HttpWebResponse hWebResponse = (HttpWebResponse)(hWebRequest.EndGetResponse(r));
                        using (StreamReader reader = new StreamReader(hWebResponse.GetResponseStream()))
                        {
                            dataReceived = reader.ReadToEnd();
                        }
                    }
                    catch (Exception e)
                    {
                        this.m_strError = e.Message;
                    }
                    readReadyEvent.Set();
                }, hWebRequest);
                readReadyEvent.WaitOne();
                readReadyEvent.Close();
                // An empty body with no exception still counts as a failure, so Extract is
                // skipped.
                if (dataReceived.Length == 0 && String.IsNullOrEmpty(this.m_strError))
                {
                    this.m_strError = "No data received";
                }
            }
            if (String.IsNullOrEmpty(this.m_strError))
            {
                if (TrimWhitespace)
                {
                    dataReceived = dataReceived.Trim(m_saTrimChars);
                }
                this.Extract(dataReceived);
            }
        }

        protected DataStream(string url, string data)
        {
            Clear();
            this.m_strError = "Not yet implemented";
        }

        public string DataReceived
        {
            get { return this.m_strReceiveData; }
            protected set { this.m_strReceiveData = value; }
        }
        public DateTime DateOfReceived
        {
            get { return this.m_DateTimeOfReceiveData; }
            protected set
            {
                this.m_DateTimeOfReceiveData = value;
            }
        }

        public bool ErrorPending()
        {
            return this.m_strError.Length > 0;
        }

        public string ErrorMessage()
        {
            return this.m_strError;
        }

        protected void Clear()
        {
            this.m_strError = "";
            this.m_strReceiveData = "";
            // Zero ticks is DateTime.MinValue and marks "no date yet".
            this.m_DateTimeOfReceiveData = new DateTime(0);
        }

        /// <summary>
        /// Builds the same envelope that Extract parses, stamped with DateOfReceived. For example,
        /// "abc" becomes "[ET-yyyyMMdd]abc[-ET]" with the date digits filled in.
        /// </summary>
        protected string Create(String dataIn)
        {
            return "[ET-" + this.DateOfReceived.ToString("yyyyMMdd") + "]" +
                       dataIn + "[-ET]";
        }

        protected bool Extract(String dataIn)
        {
            Clear();
            bool success = false;
            try
            {
                Match match = m_sRegex.Match(dataIn);
                // Assigns and tests in one step, so the return value reports whether the envelope
                // matched.
                if (success = match.Success)
                {
                    this.DateOfReceived = DateTime.ParseExact(match.Groups[1].Value, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    this.DataReceived = match.Groups[2].Value;
                }
            }
            catch (Exception e)
            {
                this.m_strError = e.Message;
            }
            // This runs both when the envelope was missing and when it held an empty payload. With
            // IgnoreSentinelNotFound, the raw input becomes the data and Clear also drops any
            // date-parse error.
            if (this.DataReceived.Length == 0)
            {
                if (IgnoreSentinelNotFound)
                {
                    Clear();
                    this.DataReceived = dataIn;
                }
                else if (String.IsNullOrEmpty(this.m_strError))
                {
                    this.m_strError = "No data available";
                }
            }
            // The result still reads false when the raw text was kept as a fallback, so check
            // ErrorPending separately.
            return success;
        }
    }
}
