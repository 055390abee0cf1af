using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MISAREN.DCOM.ISTConfig
{
    /// <summary>
    /// [主站端] 账户数据交换
    /// </summary>
    [Serializable]
    public class EtySyncDCOMMainPC_AccountData
    {

        /// <summary>
        ///ISTCfgDS.SS_Schedule 调度计划配置
        ///ISTCfgDS.SS_ScheduleStep 调度计划步骤配置
        ///ISTCfgDS.SS_ScheduleStepPara 调度计划步骤参数配置
        ///ISTCfgDS.SU_EquipConfig设备定义，设备组成
        ///ISTCfgDS.SU_EquipMonitorType 设备遥信量通申请 
        ///ISTCfgDS.SU_EquipMonitor 设备遥信量通
        ///ISTCfgDS.SU_EquipAnalogType 设备遥测量通申请
        ///ISTCfgDS.SU_EquipAnalog 设备遥测量通
        ///ISTCfgDS.SU_EquipCommandType 设备遥控量通申请
        ///ISTCfgDS.SU_EquipCommand 设备遥控量通
        ///ISTCfgDS.SU_DeviceType 装置类型
        ///ISTCfgDS.SU_Device 装置定义
        ///ISTCfgDS.SU_DeviceClass 装置分类
        ///ISTCfgDS.SU_DeviceModal 装置型号
        ///ISTCfgDS.SU_DeviceParaType 装置参数申请
        ///ISTCfgDS.SU_DevicePara 装置参数
        ///ISTCfgDS.SU_DeviceMonitorType 装置遥信量通申请
        ///ISTCfgDS.SU_DeviceMonitor 装置遥信量通
        ///ISTCfgDS.SU_DeviceAnalogType 装置遥测量通申请
        ///ISTCfgDS.SU_DeviceAnalog 装置遥测量通
        ///ISTCfgDS.SU_DeviceCommandType 装置遥控量通申请
        ///ISTCfgDS.SU_DeviceCommand 装置遥控量通
        ///ISTCfgDS.SU_GEquip 综合装置
        ///ISTCfgDS.SU_GEquipCfg 综合装置配置
        ///ISTCfgDS.SU_GEquipModal 综合智能装置型号
        ///ISTCfgDS.SU_Modal 智能终端型号
        ///ISTCfgDS.SU_ModalPara 智能终端型号参数
        ///ISTCfgDS.SU_Equip 智能终端
        ///ISTCfgDS.SU_EquipPara 智能终端参数
        ///ISTCfgDS.SU_KeyMeasure 遥信参数
        ///ISTCfgDS.SU_AIMeasure 遥测参数
        ///ISTCfgDS.SU_RTUPara RTU参数定义
        ///ISTCfgDS.SU_RTU RTU配置定义
        ///ISTCfgDS.SU_RTULine RTU接线
        ///ISTCfgDS.SU_RTURegister RTU寄存器配置
        ///ISTCfgDS.SU_RTUStatusWord RTU状态定义
        ///ISTCfgDS.SU_RTUParaGroup RTU召唤参数
        ///ISTCfgDS.SU_RTUHardCalculation RTU硬接点计算方式
        ///ISTCfgDS.SU_RTUHardOutput RTU硬接点配置
        ///ISTCfgDS.SU_RTUAccTypeMonitor RTU累积量信号量通
        ///ISTCfgDS.SU_RTUAccTypeAnalog  RTU累积量遥测量通
        ///ISTCfgDS.SU_SysParam      系统参数
        ///ISTCfgDS.SU_GProtocolEquipClassCfg  通信协议装置分类
        ///ISTCfgDS.SU_GProtocolEquipMode  通信协议装置型号
        ///ISTCfgDS.SU_CommPackageParaCfg  通信报文解析参数
        ///ISTCfgDS.SU_Line 接线
        /// </summary>
        public ISTCfgDataSet ISTCfgDS = null;

        /// <summary>
        ///ISTCfgOptDS.SU_Org 机构表
        /// </summary>
        public ISTCfgOperatorDataSet ISTCfgOptDS = null;

        
        /// <summary>
        /// 进入调度单步骤操作时，需同调度服务器传输的调度步骤配置
        /// </summary>
        public List<string> ISTStepCfg = new List<string>();
    }
}
