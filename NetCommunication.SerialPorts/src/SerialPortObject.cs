/*
 * Wraps one SerialPort configured from a stSerialPortParam, and forwards traffic and status
 * changes to the callbacks carried in that struct. Open attaches DataReceive to the port's
 * DataReceived event and Close detaches it, so incoming data reaches the byte and string callbacks
 * only between those two calls. Each operation reports its outcome as a string: "Successful",
 * "Fail", "NotOpen" or "Exception:" plus the message. Exceptions from sending, opening and closing
 * also raise the "Exception" status, while receive errors are only stored for OutputException.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace NetCommunication.SerialPorts
{
    public class SerialPortObject
    {
        #region 变量
        /// <summary>
        /// Created in the constructor and never replaced, so every method except ByteDataReceive
        /// assumes it is non-null.
        /// </summary>
        SerialPort      serialPort              = null;
        private event RecvStrInfoDelegate       RecvStrEvent;
        private event RecvByteInfoDelegate      RecvByteEvent;
        private event StatusChangeDelegate      StatusEvent;

        /// <summary>
        /// Passed as the first argument of every callback, so subscribers can tell which port
        /// raised them.
        /// </summary>
        string          strComName              = "";
        string          strComInfo              = "";
        string          strEx                   = "";
        /// <summary>
        /// Milliseconds DataReceive waits before reading, so more of a message can arrive and be
        /// delivered in one callback.
        /// </summary>
        int             nRecvDelayMs            = 100;
        Thread          tdReceiveData           = null;
         ManualResetEvent        manualConnectCom        = null;
        int             nStatusIndex            = 0;

        #endregion

        #region 构造函数
        public SerialPortObject(stSerialPortParam Param, int Delay = 100)
        {
            serialPort = new SerialPort();
            strComName = Param.ComName;
            serialPort.PortName = Param.ComNum;
            serialPort.BaudRate = Param.BaudRate;
            serialPort.DataBits = Param.DataBits;

            switch (Param.StopBits)
            {
                case eStopBits.None:
                    // SerialPort refuses StopBits.None, so None keeps its default of one stop bit.
                    serialPort.StopBits = StopBits.One;
                    break;
                case eStopBits.One:
                    serialPort.StopBits = StopBits.One;
                    break;
                case eStopBits.OnePointFive:
                    serialPort.StopBits = StopBits.OnePointFive;
                    break;
                case eStopBits.Two:
                    serialPort.StopBits = StopBits.Two;
                    break;
            }

            switch (Param.Parity)
            {
                case eParity.None:
                    serialPort.Parity = Parity.None;
                    break;
                case eParity.Odd:
                    serialPort.Parity = Parity.Odd;
                    break;
                case eParity.Even:
                    serialPort.Parity = Parity.Even;
                    break;
            }

            // Read throws TimeoutException if no byte arrives within one second.
            serialPort.ReadTimeout = 1000;
            serialPort.DtrEnable = true;
            serialPort.RtsEnable = true;

            nStatusIndex = Param.StatusIndex;
            // Enum values format by name, e.g. "COM3,9600,8,One,None".
            strComInfo = $"{Param.ComNum},{Param.BaudRate},{Param.DataBits},{Param.StopBits},{Param.Parity}";
            nRecvDelayMs = Delay;

            // Any of these delegates may be null in the struct; adding null leaves the event
            // empty, and the ?.Invoke calls then do nothing.
            RecvStrEvent            += Param.DecodeRecvStrEvent;
            RecvByteEvent           += Param.DecodeRecvByteEvent;
            StatusEvent             += Param.StatusEvent;
        }
        #endregion
        
        public bool IsOpen()
        {
            return serialPort.IsOpen;
        }

        public string Open()
        {
            try
            {
                if(!serialPort.IsOpen)
                {
                    serialPort.Open();

                    // Subscribed only after Open succeeds, so a failed open leaves no receive
                    // handler attached.
                    serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceive);

                    SetStatus("Opened");
                    return "Successful";
                }
                else
                {
                    return "Fail";
                }
            }
            catch (Exception ex)
            {
                // Removing a handler that was never added is harmless, so this is correct
                // whichever step threw.
                serialPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceive);
                SetStatus("Exception");
                return "Exception:" + ex.Message;
            }
        }

        public string Close()
        {
            try
            {
                if(serialPort.IsOpen)
                {
                    serialPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceive);
                    serialPort.Close();
                    SetStatus("Closed");
                    return "Successful";
                }
                else
                {
                    // Detaches the handler even when the port is already closed.
                    serialPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceive);
                    return "Fail";
                }
                
            }
            catch (Exception ex)
            {
                SetStatus("Exception");
                return "Exception:" + ex.Message;
            }
        }

        public string Send(string strContent)
        {
            try
            {
                if(!serialPort.IsOpen)
                {
                    return "NotOpen";
                }
                // Uses the same Encoding.Default that DataReceive uses to decode, so strings match
                // in both directions.
                Byte[] senddata = Encoding.Default.GetBytes(strContent);
                serialPort.Write(senddata, 0, senddata.Length); 

                return "Successful";
            }
            catch (Exception ex)
            {
                SetStatus("Exception");
                return "Exception:" + ex.Message;
            }
        }

        public string Send(Byte[] btContent,int btContentLength=0)
        {
            try
            {
                if (!serialPort.IsOpen)
                {
                    return "NotOpen";
                }
                // A length of 0 means the whole array: a 10-byte array with btContentLength 4
                // writes 4 bytes, and with 0 it writes 10. A length beyond the array makes Write
                // throw, which is returned as "Exception:".
                int Length = btContent.Length;
                if(btContentLength!=0)
                    Length = btContentLength;
                  
                serialPort.Write(btContent, 0, Length);

                return "Successful";
            }
            catch (Exception ex)
            {
                SetStatus("Exception");
                return "Exception:" + ex.Message;
            }
        }

        private void ByteDataReceive()
        {
            Byte[] ReceivedData = new Byte[1024];
            // Blocks whenever the event is reset and loops while it is set. Each pass reads at
            // most 1024 bytes and skips the callback when nothing was read.
            while (manualConnectCom.WaitOne())
            {
                if (IsOpen())
                {
                    Int32 length = serialPort.Read(ReceivedData, 0, ReceivedData.Length);
                    if (length == 0)
                        continue;

                    RecvByteEvent?.Invoke(strComName, ReceivedData);
                }
            }
        }

        /// <summary>
        /// SerialPort raises this on a secondary thread, so the callbacks run off the caller's
        /// thread and may overlap with Send.
        /// </summary>
        private void DataReceive(object sender, SerialDataReceivedEventArgs e)
        {
            // Cleared on each call, so OutputException reports only the most recent receive.
            strEx = "";

            if (serialPort.IsOpen)
            {
                try
                {
                    Thread.Sleep(nRecvDelayMs);
                    // Sized from the bytes buffered after the delay. If none arrived, an empty
                    // array is read and passed on.
                    Byte[] ReceivedData = new Byte[serialPort.BytesToRead];
                    serialPort.Read(ReceivedData, 0, ReceivedData.Length); //读取数据的同时初始化数据大小

                    // The byte callback runs first, and the string callback then gets the same
                    // bytes decoded.
                    RecvByteEvent?.Invoke(strComName, ReceivedData);
                    
                    string RecvContent  = Encoding.Default.GetString(ReceivedData);
                    RecvStrEvent?.Invoke(strComName, RecvContent);
                    
                }
                catch (Exception ex)
                {
                    strEx = ex.Message;
                }
            }
        }

        private void SetStatus(string strStatus)
        {
            // The configured StatusIndex lets a subscriber serving several ports locate this one.
            StatusEvent?.Invoke(strComName, strStatus, nStatusIndex);
        }

        public string OutputException()
        {
            return strEx;
        }
    }
}
