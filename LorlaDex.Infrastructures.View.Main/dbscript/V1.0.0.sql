-- 盒子的数据库 lorladex：LorlaDex.Infrastructures.DB 各管理类用到的表（安装程序 dbscript\ 下的脚本，文件名带版本号）
-- 记录类表（入场、出场、账单）把整条记录以 JSON 存在 Data 列，查询用到的字段另列出来
SET NAMES utf8mb4;

CREATE TABLE IF NOT EXISTS sys_boxinformation (systemver varchar(20), databasever varchar(20));
INSERT INTO sys_boxinformation (systemver, databasever) SELECT 'V1.0.0', 'V1.0.0' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM sys_boxinformation);

CREATE TABLE IF NOT EXISTS sys_key_value_setting (
  KeyType varchar(20) NOT NULL DEFAULT '0', KeyID varchar(64) NOT NULL, KeyName varchar(100), ValueText text, Remark varchar(200),
  PRIMARY KEY (KeyType, KeyID));

-- 设备：控制机（IsParkingControll=1）与其下的相机等子设备
CREATE TABLE IF NOT EXISTS dev_device (
  ID int unsigned NOT NULL PRIMARY KEY, ParentDeviceID int unsigned NOT NULL DEFAULT 0, Name varchar(64), IP varchar(40), Mac varchar(40),
  DeviceType int NOT NULL DEFAULT 0, EnterOutType int NOT NULL DEFAULT 0, IsParkingControll tinyint NOT NULL DEFAULT 0);
-- 控制机按套餐的开闸方式
CREATE TABLE IF NOT EXISTS dev_open_barrier_mode (DeviceID int unsigned NOT NULL, SealId int NOT NULL, OpenBarrierMode int NOT NULL, PRIMARY KEY (DeviceID, SealId));

-- 套餐（54 为临时车套餐）；FullDate=1 的月租套餐全天有效
CREATE TABLE IF NOT EXISTS crd_set_meal (
  ID int NOT NULL PRIMARY KEY, SetMealType int NOT NULL, NickName varchar(64), DefaultName varchar(64), SealTempId int NOT NULL DEFAULT 54,
  FullDate tinyint NOT NULL DEFAULT 0, StartTime datetime, EndTime datetime, Week varchar(7) NOT NULL DEFAULT '1111111', IsPeriod tinyint NOT NULL DEFAULT 0);
INSERT IGNORE INTO crd_set_meal (ID, SetMealType, NickName, DefaultName, SealTempId) VALUES (54, 5, '临时车', '临时车', 54);
-- 人员；IsTemp=1 的一行为临时车的车主
CREATE TABLE IF NOT EXISTS crd_person (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, No varchar(32) NOT NULL, Name varchar(64), IdentityNO varchar(32), IdentityType int NOT NULL DEFAULT 0,
  Sex int NOT NULL DEFAULT 0, IsTemp tinyint NOT NULL DEFAULT 0, UNIQUE KEY (No));
INSERT IGNORE INTO crd_person (No, Name, IsTemp) VALUES ('TEMP', '临时车主', 1);
-- 人员的虚拟车位（套餐与有效期）
CREATE TABLE IF NOT EXISTS crd_virtual_slot (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, PersonID int NOT NULL, SetMealID int NOT NULL, StartDate datetime, EndDate datetime,
  StopUsing int NOT NULL DEFAULT 0, StopServiceTime datetime, VehicleCount int NOT NULL DEFAULT 1, IsDefault tinyint NOT NULL DEFAULT 1);
-- 凭证（车牌等）
CREATE TABLE IF NOT EXISTS crd_credential (
  No varchar(32) NOT NULL, Type int NOT NULL, State int NOT NULL DEFAULT 0, Plate varchar(32), PersonID int NOT NULL, PRIMARY KEY (No, Type));
CREATE TABLE IF NOT EXISTS crd_plate_lock (
  Plate varchar(32) NOT NULL PRIMARY KEY, PersonNo varchar(32), Status int NOT NULL DEFAULT 1, Message varchar(200), DeviceId int unsigned NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS crd_special_vehicle (Plate varchar(32) NOT NULL PRIMARY KEY, OwnerName varchar(64), StartTime datetime, EndTime datetime);
CREATE TABLE IF NOT EXISTS crd_visitor_appointment (
  AppointmentNo varchar(40) NOT NULL PRIMARY KEY, Plate varchar(32), Status int NOT NULL DEFAULT 0, Data longtext);
CREATE TABLE IF NOT EXISTS crd_visitor_record (SerialNo varchar(40) NOT NULL PRIMARY KEY, Plate varchar(32), AppointmentNo varchar(40), CancelOpenGate tinyint NOT NULL DEFAULT 0, Data longtext);

CREATE TABLE IF NOT EXISTS opr_operator (OperatorNO varchar(32) NOT NULL PRIMARY KEY, OperatorName varchar(64));
INSERT IGNORE INTO opr_operator VALUES ('admin', '管理员');

-- 通行规则（一行）与按套餐的过闸设置
CREATE TABLE IF NOT EXISTS par_passage_rules (
  ID int NOT NULL PRIMARY KEY, MonthCredentialEnterOutMode int NOT NULL DEFAULT 0, RecPrecision int NOT NULL DEFAULT 0, CompareFailProcessMode int NOT NULL DEFAULT 0,
  CompareFailProcessCharge int NOT NULL DEFAULT 0, MonthCarStayViolatedTime int NOT NULL DEFAULT 0, TempCarQuickExit int NOT NULL DEFAULT 0, TempCarStayViolatedMoney int NOT NULL DEFAULT 0);
INSERT IGNORE INTO par_passage_rules (ID) VALUES (1);
CREATE TABLE IF NOT EXISTS par_passage_set (SetMealID int NOT NULL PRIMARY KEY, PassBarrierOpen int NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS par_pay_type (ID int NOT NULL PRIMARY KEY, Name varchar(32), Description varchar(100), WitholdFlag tinyint NOT NULL DEFAULT 0, IsCloudPay tinyint NOT NULL DEFAULT 0);
INSERT IGNORE INTO par_pay_type VALUES (13, '现金', '现金支付', 0, 0), (27, '代扣', '无感代扣', 1, 1), (30, '云支付', '扫码支付', 0, 1);
CREATE TABLE IF NOT EXISTS par_discount_policy (ID int NOT NULL PRIMARY KEY, Name varchar(64));
CREATE TABLE IF NOT EXISTS par_park_info (ID int NOT NULL PRIMARY KEY, QRCodeUrl varchar(300) COMMENT '{0} 为入场记录号');
-- 收费标准：XML 文件的下载地址（文件在程序目录 CalcFreeXml 下）与各套餐的参数
CREATE TABLE IF NOT EXISTS par_charging_standard (FeeNO varchar(32) NOT NULL PRIMARY KEY, ConfigFilePath varchar(300));
CREATE TABLE IF NOT EXISTS par_charging_standard_param (SealID int NOT NULL PRIMARY KEY);
CREATE TABLE IF NOT EXISTS par_month_delay_param (ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, Data longtext);
CREATE TABLE IF NOT EXISTS par_event_text (EventName varchar(64) NOT NULL PRIMARY KEY, EventText varchar(100));

-- 显示与语音
CREATE TABLE IF NOT EXISTS das_basic (ChangingId int NOT NULL, IsDefault tinyint NOT NULL DEFAULT 0, Data longtext, PRIMARY KEY (ChangingId, IsDefault));
CREATE TABLE IF NOT EXISTS das_extend_card (SealId int NOT NULL PRIMARY KEY, Title varchar(64), SealNamePlay varchar(64), NeedCarNum tinyint NOT NULL DEFAULT 0, NeedHello tinyint NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS das_extend_holiday (ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, Hello varchar(100), StartDate datetime, EndDate datetime);

-- 进出记录与账单
CREATE TABLE IF NOT EXISTS rec_enter (
  ID varchar(40) NOT NULL PRIMARY KEY, CredentialNo varchar(32), CredentialType int NOT NULL DEFAULT 0, PersonID int NOT NULL DEFAULT 0, Plate varchar(32),
  EnterOutType int NOT NULL DEFAULT 0, EnterTime datetime NOT NULL, WasGone tinyint NOT NULL DEFAULT 0, GoneTime datetime, Synced tinyint NOT NULL DEFAULT 0, Data longtext,
  KEY (CredentialNo), KEY (Plate));
CREATE TABLE IF NOT EXISTS rec_out (
  ID varchar(40) NOT NULL PRIMARY KEY, EnterID varchar(40), CredentialNo varchar(32), PersonID int NOT NULL DEFAULT 0, Plate varchar(32),
  OutTime datetime NOT NULL, Synced tinyint NOT NULL DEFAULT 0, Data longtext, KEY (EnterID), KEY (PersonID));
CREATE TABLE IF NOT EXISTS rec_charge (
  ID varchar(40) NOT NULL PRIMARY KEY, EnterID varchar(40), CredentialNo varchar(32), CreateTime datetime, Fees decimal(10,2) NOT NULL DEFAULT 0,
  ActualPaid decimal(10,2) NOT NULL DEFAULT 0, PayTypeID int NOT NULL DEFAULT 0, IsCloudPay tinyint NOT NULL DEFAULT 0, Synced tinyint NOT NULL DEFAULT 0, Data longtext, KEY (EnterID));
-- 算好未缴的账单（每条入场记录一张）
CREATE TABLE IF NOT EXISTS rec_charge_temp (EnterID varchar(40) NOT NULL PRIMARY KEY, ID varchar(40), AccountReceivable decimal(10,2), CreateTime datetime, Data longtext);
CREATE TABLE IF NOT EXISTS rec_request (
  RecordId varchar(40) NOT NULL PRIMARY KEY, DeviceId int unsigned NOT NULL DEFAULT 0, Plate varchar(32), Processed tinyint NOT NULL DEFAULT 0, CreateTime datetime NOT NULL, Json longtext);
CREATE TABLE IF NOT EXISTS rec_request_out (RecordId bigint unsigned NOT NULL PRIMARY KEY, Processed tinyint NOT NULL DEFAULT 0, CreateTime datetime NOT NULL, Json longtext);
CREATE TABLE IF NOT EXISTS rec_park_bll_logs (ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, CredentialNo varchar(32), Content varchar(1000), LogType int NOT NULL, LogTime datetime NOT NULL, KEY (CredentialNo));
CREATE TABLE IF NOT EXISTS rec_event (ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, EventType int NOT NULL, DeviceID int unsigned, CredentialNo varchar(32), EventTime datetime, Data longtext);
CREATE TABLE IF NOT EXISTS rec_system_event (ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, EventType int NOT NULL, DeviceID int unsigned, CredentialNo varchar(32), EventTime datetime NOT NULL);
CREATE TABLE IF NOT EXISTS rec_not_motor_vehicle (ID varchar(40) NOT NULL PRIMARY KEY, DeviceID int unsigned, PassTime datetime, PicPath varchar(300), OperatorNO varchar(32), DataSource int NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS rec_vip_pass (ID varchar(40) NOT NULL PRIMARY KEY, Plate varchar(32), DeviceID int unsigned, EnterOutType int, EventTime datetime, PicturePath varchar(300), Remark varchar(200), OperatorNO varchar(32));
CREATE TABLE IF NOT EXISTS rec_in_port (CredentialNo varchar(32) NOT NULL, CredentialType int NOT NULL, DeviceId int unsigned NOT NULL, Status int NOT NULL, EventTime datetime, PRIMARY KEY (CredentialNo, CredentialType, DeviceId));
CREATE TABLE IF NOT EXISTS rec_place_share (ShareOrderID varchar(40) NOT NULL PRIMARY KEY, Data longtext);
CREATE TABLE IF NOT EXISTS rec_slot_book (ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, Plate varchar(32), Status int NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS rec_cloud_discount (ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, Data longtext);
CREATE TABLE IF NOT EXISTS rec_picture_process (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, RecordId varchar(40), PicPath varchar(300), WaterString varchar(1000), Status int NOT NULL DEFAULT 0, TryTimes int NOT NULL DEFAULT 0);
-- 待同步的报文（业务类型以 _UP 结尾送中心，以 _DOWN 结尾下发控制机）
CREATE TABLE IF NOT EXISTS task_data (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, Req longtext, BusinessType varchar(32), DataID varchar(40), DataType int NOT NULL DEFAULT 0,
  Processed tinyint NOT NULL DEFAULT 0, CreateTime datetime NOT NULL);

-- 区域车位
CREATE TABLE IF NOT EXISTS area_parking_place (
  AreaNo varchar(32) NOT NULL PRIMARY KEY, RemainParkingPlace int NOT NULL DEFAULT 0, IsSchedule tinyint NOT NULL DEFAULT 0,
  UpdateTime datetime, DownLoadTime datetime, NeedDownLoadImmediately tinyint NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS area_device (AreaNo varchar(32) NOT NULL, DeviceID int unsigned NOT NULL, PRIMARY KEY (AreaNo, DeviceID));

-- 视频
CREATE TABLE IF NOT EXISTS dev_video_source (
  ID int NOT NULL AUTO_INCREMENT PRIMARY KEY, CamreaIp varchar(40), Name varchar(64), IPAddress varchar(40), DisplayIndex int, MasterID int unsigned, Channel int);
CREATE TABLE IF NOT EXISTS dev_video_talk (DeviceId varchar(40) NOT NULL PRIMARY KEY, DeviceName varchar(64), DeviceType int NOT NULL DEFAULT 0);

-- 代理 ValbeNex 的云平台设置（SysCloudInfoService.GetModel 取第一行；代理的库见其 Config/Settings.ini）
CREATE TABLE IF NOT EXISTS sys_cloud_info (
  CGUID varchar(64) NOT NULL PRIMARY KEY, XmppDomain varchar(100), XmppPort int NOT NULL DEFAULT 0, XmppUserName varchar(64), XmppPwd varchar(64),
  JIDDataUpload varchar(100), JIDFileUpload varchar(100), XmppMode varchar(20), XmppResource varchar(64), PlatformID int NOT NULL DEFAULT 0,
  PlatformName varchar(100), Url varchar(200), FileMode int NOT NULL DEFAULT 0);
-- 中心（issue 13）：中心地址（CommunicationManager 以 9021/9023 连它）与中心的算费接口地址（WebApiProxy）
INSERT IGNORE INTO sys_key_value_setting (KeyType, KeyID, KeyName, ValueText, Remark) VALUES
  ('0', 'CenterIP', 'CenterIP', '127.0.0.1', '中心地址'), ('0', 'CalFeeUrl', 'CalFeeUrl', 'http://127.0.0.1:8092/', '中心算费接口地址');
