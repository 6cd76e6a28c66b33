/*
 * Holds shared per-channel settings and runtime state as public arrays indexed by channel: stop
 * and warning thresholds, enable, opened and data-received flags with a no-data counter, serial
 * port parameters and objects, and readings for mirrors, gases and temperature rise. Most arrays
 * have 10 slots, but the two threshold arrays and the display flags have 8.
 */
using System;
using NetCommunication.SerialPorts;

namespace IntelligentSoftware
{
    /// <summary>
    /// Indices 8 and 9 are valid for the 10-slot arrays but out of range for the 8-slot ones.
    /// </summary>
    public class Parameters
    {
        //软件名称
        public String strSoftwareName = "";
        //设备号
        public String strEquipmentName = "";

        //与报警温度对比的报警值
        public Double[] dPreSetThres_Stop = new double[8];

        //预警温度
        public Double[] dPreSetThres_Warning = new double[8];
        //是否为使能的刀
        public Boolean[] bCuttersEnabled = new Boolean[10];

        //鉴定是否初始化了串口
        public Boolean[] bCutterOpened = new Boolean[10];

        //是否有数据接收
        public Boolean[] bIsReceived = new Boolean[10];

        //是否有数据接收的统计
        public int[] nNoDataCount = new int[10];

        //串口参数
        public stSerialPortParam[] serialPortParams = new stSerialPortParam[10];

        //正在刷新页面控件
        public Boolean bRefreshing = false;

        //上保护镜
        public Double[] dUpProtectMirror = new double[10];

        //下保护镜
        public Double[] dDownProtectMirror = new double[10];

        //上准直镜
        public Double[] dUpCollimationMirror = new double[10];

        //下准直镜
        public Double[] dDownCollimationMirror = new double[10];

        //聚焦镜
        public Double[] dFocusMirror = new double[10];

        //下扩束镜
        public Double[] dDownExpansionMirror = new double[10];

        //吹气
        public Double[] dPassGas = new double[10];

        //切割气
        public Double[] dCuttingGas = new double[10];

        //升温
        public Double[] dRisingTemperature = new double[10];

        /// <summary>
        /// Each slot keeps its default value until assigned.
        /// </summary>
        public SerialPortObject[] serialPortObjects = new SerialPortObject[10];

        //是否显示参数
        public Boolean[] bIsShowedParam = new Boolean[]
        {
            true, true, true, true, true, true, true, true
        };
    }
}
