/*
 * Declares the callback signatures, the settings struct and the stop-bit and parity choices that
 * SerialPortObject's constructor maps onto SerialPort.
 */
namespace NetCommunication.SerialPorts
{
    public delegate void RecvStrInfoDelegate(string RecvName, string strRecv);
    public delegate void RecvByteInfoDelegate(string RecvName, byte[] btRecv);
    public delegate void StatusChangeDelegate(string StatusName, string ChangeText, int ChangeIndex);
    public struct stSerialPortParam
    {
        public string       ComName;
        public string       ComNum;
        public int          BaudRate;
        public int          DataBits;
        public eStopBits    StopBits;
        public eParity      Parity;
        /// <summary>
        /// Copied unchanged into every status callback as ChangeIndex.
        /// </summary>
        public int          StatusIndex;
        public RecvStrInfoDelegate     DecodeRecvStrEvent;
        public RecvByteInfoDelegate    DecodeRecvByteEvent;
        public StatusChangeDelegate    StatusEvent;


    }

    /// <summary>
    /// SerialPortObject maps None to one stop bit.
    /// </summary>
    public enum eStopBits
    {
        None        = 0,
        One         = 1,
        OnePointFive= 2,
        Two         = 3
    }

    /// <summary>
    /// Has no Mark or Space, so only these three parities can be configured.
    /// </summary>
    public enum eParity
    {
        None        = 0,
        Odd         = 1,
        Even        = 2
    }
}
