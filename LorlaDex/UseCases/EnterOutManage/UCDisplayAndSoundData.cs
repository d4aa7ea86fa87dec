/*
 * Builds the voice prompt, three small LED texts and the LCD content for a display-and-sound
 * record, writing the results into that same record. FillDisplayAndSoundData finds a template by
 * ChangingId in the stored basic data, falling back to the default set. Each template then goes
 * through ParseSoundPropertys, which replaces {letters} tags from the card extension matched by
 * SealId. It then goes through ParseSoundNumArgs, which replaces {digits} tags with amounts, dates
 * and times from the record. LED texts have their bracket markers stripped, and the LCD status
 * block is assembled from the finished Sound, the set meal type and the record's times and
 * amounts.
 */
using System;
using System.Collections.Generic;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Utility;
using LorlaDex.Entities.Maintainance;
using System.Text.RegularExpressions;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 处理灯显与语音信息
    /// </summary>
    public class UCDisplayAndSoundData
    {
        /// <summary>
        /// Must equal the named group in both patterns below, since both parsers read the captured
        /// tag through this name.
        /// </summary>
        private const string GROUP_NAME_ARG = "gp";
        /// <summary>
        /// Matches a brace pair holding only ASCII digits, e.g. {4}; a mixed tag such as {a1}
        /// matches neither this nor the letter pattern and stays in the text.
        /// </summary>
        private static Regex m_regexSoundNumArg = new Regex("\\{(?<gp>[0-9]+)\\}", RegexOptions.Compiled);
        /// <summary>
        /// Matches a brace pair holding only ASCII letters, e.g. {c}, so the two patterns never
        /// match the same tag.
        /// </summary>
        private static Regex m_regexSoundPropertyArg = new Regex("\\{(?<gp>[a-zA-Z]+)\\}", RegexOptions.Compiled);
        private IDisplayAndSoundDataManager m_DASManager;
        private ISetMealManager m_setMealManager;
        public UCDisplayAndSoundData(IDisplayAndSoundDataManager DASManager, ISetMealManager setMealManager)
        {
            m_DASManager = DASManager;
            m_setMealManager = setMealManager;
        }
        /// <summary>
        /// 给基本参数类填充相关信息
        /// </summary>
        /// <param name="displayAndSoundData">基本参数类</param>
        public void FillDisplayAndSoundData(DisplayAndSoundData displayAndSoundData)
        {
            // Templates chosen in the voice block are kept here for the later blocks; if that
            // block throws before choosing them, they stay empty and every display output is
            // cleared.
            string strTempSound = string.Empty;
            string strTempLed1DisplayData = string.Empty;
            string strTempLed2DisplayData = string.Empty;
            string strTempLed3DisplayData = string.Empty;
            string strTempCustomLcdDisplayData = string.Empty;
            DisplayAndSoundData dasData = null;

            #region 语音
            try
            {
                // Lookup order is Sound from the list read with false, then that record's
                // DefaultSound, then Sound from the list read with true.
                List<DisplayAndSoundData> dasdataList = m_DASManager.GetAllBasicData(false);
                dasData = dasdataList.Find(p => p.ChangingId == displayAndSoundData.ChangingId);
                strTempSound = (dasData == null) ? string.Empty : dasData.Sound;
                if (string.IsNullOrEmpty(strTempSound) && dasData != null)
                {
                    strTempSound = dasData.DefaultSound;
                }
                if (string.IsNullOrEmpty(strTempSound))
                {
                    // dasData is replaced by this second lookup, so the LED and LCD templates
                    // below come from the record that supplied the sound, or are empty when this
                    // list has no match.
                    List<DisplayAndSoundData> dasdataDefaultList = m_DASManager.GetAllBasicData(true);
                    dasData = dasdataDefaultList.Find(p => p.ChangingId == displayAndSoundData.ChangingId);
                    strTempSound = (dasData == null) ? string.Empty : dasData.Sound;
                }

                // These read whichever record the lookup ended on, which can be null after the
                // fallback.
                strTempLed1DisplayData = (dasData == null) ? string.Empty : dasData.Led1DisplayData;
                strTempLed2DisplayData = (dasData == null) ? string.Empty : dasData.Led2DisplayData;
                strTempLed3DisplayData = (dasData == null) ? string.Empty : dasData.Led3DisplayData;
                strTempCustomLcdDisplayData = (dasData == null) ? string.Empty : dasData.CustomLcdDisplayData.Text;

                // Cleared before parsing so that an empty template leaves no prompt from the
                // caller's value.
                displayAndSoundData.Sound = "";
                if (!string.IsNullOrEmpty(strTempSound))
                {
                    // Letter tags are replaced first and digit tags second, so a {digits} tag
                    // inside a substituted value such as a greeting or title is expanded too.
                    strTempSound = ParseSoundPropertys(displayAndSoundData, strTempSound);
                    strTempSound = ParseSoundNumArgs(displayAndSoundData, strTempSound);
                    displayAndSoundData.Sound = strTempSound;
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            #endregion
            #region 小屏1led显示
            try
            {
                // Each display block clears its field first and has its own try, so a failure is
                // logged and leaves only this output empty while the other blocks still run.
                displayAndSoundData.Led1DisplayData = "";
                if (!string.IsNullOrEmpty(strTempLed1DisplayData))
                {
                    strTempLed1DisplayData = ParseSoundPropertys(displayAndSoundData, strTempLed1DisplayData);
                    strTempLed1DisplayData = ParseSoundNumArgs(displayAndSoundData, strTempLed1DisplayData);
                    // The [n2], [h1] and [n1] markers that the parsers insert are removed for
                    // screen text, while Sound keeps them.
                    displayAndSoundData.Led1DisplayData = strTempLed1DisplayData.Replace("[n2]", "").Replace("[h1]", "").Replace("[n1]", "");
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            #endregion
            #region 小屏2led显示
            try
            {
                displayAndSoundData.Led2DisplayData = "";
                if (!string.IsNullOrEmpty(strTempLed2DisplayData))
                {
                    strTempLed2DisplayData = ParseSoundPropertys(displayAndSoundData, strTempLed2DisplayData);
                    strTempLed2DisplayData = ParseSoundNumArgs(displayAndSoundData, strTempLed2DisplayData);
                    // Same steps as the first LED, using the second template.
                    displayAndSoundData.Led2DisplayData = strTempLed2DisplayData.Replace("[n2]", "").Replace("[h1]", "").Replace("[n1]", "");
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            #endregion
            #region 小屏3led显示
            try
            {
                displayAndSoundData.Led3DisplayData = "";
                if (!string.IsNullOrEmpty(strTempLed3DisplayData))
                {
                    strTempLed3DisplayData = ParseSoundPropertys(displayAndSoundData, strTempLed3DisplayData);
                    strTempLed3DisplayData = ParseSoundNumArgs(displayAndSoundData, strTempLed3DisplayData);
                    // Same steps as the first LED, using the third template.
                    displayAndSoundData.Led3DisplayData = strTempLed3DisplayData.Replace("[n2]", "").Replace("[h1]", "").Replace("[n1]", "");
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            #endregion
            #region LCD动态消息
            // Created before the try, so CustomLcdDisplayData is always replaced with a new object
            // that holds the parsed text, or its default Text when the template is empty or
            // parsing fails.
            CustomLcdDisplayData customLcdData = new CustomLcdDisplayData();
            try
            {
                if (!string.IsNullOrEmpty(strTempCustomLcdDisplayData))
                {
                    strTempCustomLcdDisplayData = ParseSoundPropertys(displayAndSoundData, strTempCustomLcdDisplayData);
                    strTempCustomLcdDisplayData = ParseSoundNumArgs(displayAndSoundData, strTempCustomLcdDisplayData);
                    customLcdData.Text = strTempCustomLcdDisplayData;
                }
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
            displayAndSoundData.CustomLcdDisplayData = customLcdData;
            #endregion
            #region LCD状态消息
            LcdDisplayData lcdData = new LcdDisplayData();
            try
            {
                // Stays "0" unless a periodic set meal fills in the days left.
                lcdData.RemainDays = "0";
                // Without a VirtualSlot no set meal is looked up and the menu is Default.
                if (displayAndSoundData.VirtualSlot == null)
                {
                    lcdData.MenuId = (int)enumLcdMenuId.Default;
                }
                else
                {
                // The set meal is fetched by SealId; the menu depends on its type and on
                // EnterOutType, where 1 and 3 pick the In menus and every other value picks the
                // Out menus.
                EnumSetMealType SetMealType = m_setMealManager.GetByIndex(displayAndSoundData.SealId).SetMealType;

                // Set meal types other than the three listed leave MenuId at the value
                // LcdDisplayData starts with and RemainDays at "0".
                switch (SetMealType)
                {
                    case EnumSetMealType.NotPeriod:
                        if (displayAndSoundData.EnterOutType == 1 || displayAndSoundData.EnterOutType == 3)
                        {
                            lcdData.MenuId = (int)enumLcdMenuId.TempIn;
                        }
                        else
                        {
                            lcdData.MenuId = (int)enumLcdMenuId.TempOut;
                        }
                        break;
                    case EnumSetMealType.PeriodStyleCount:
                    case EnumSetMealType.PeriodStyleTime:
                        if (displayAndSoundData.EnterOutType == 1 || displayAndSoundData.EnterOutType == 3)
                        {
                            lcdData.MenuId = (int)enumLcdMenuId.MonthIn;
                        }
                        else
                        {
                            lcdData.MenuId = (int)enumLcdMenuId.MonthOut;
                        }
                        // Reuses tag 0, the days-left count, with its marker removed; an end date
                        // five days from today puts 6 inside the font markup.
                        lcdData.RemainDays = string.Format("<font size='+10' color='#FFFF00'>{0}</font>", ParseSoundNumArg(displayAndSoundData, 0).Replace("[n2]", ""));
                        break;
                }
                }
                // Depends on the voice block above having already set Sound on the record.
                lcdData.LcdText = displayAndSoundData.Sound.Replace("[n2]", "").Replace("[h1]", "").Replace("[n1]", "");
                lcdData.CarNum = string.Format("<font size='+2'>{0}</font>", displayAndSoundData.Plate);
                lcdData.InTime = displayAndSoundData.EnterTime;
                lcdData.OutTime = displayAndSoundData.OutTime;
                lcdData.Balance = "0.00";
                lcdData.RealPay = "";
                // The stay time as produced for tag 11, with only its [n2] markers removed.
                lcdData.StayTime = GetStayTimes(displayAndSoundData.EnterTime, displayAndSoundData.OutTime).Replace("[n2]", "");
                // "#0.00" always gives two decimals and at least one integer digit: 5 becomes
                // "5.00" and 0.5 becomes "0.50".
                lcdData.NeedPay = displayAndSoundData.Fees.ToString("#0.00");
                lcdData.RealPay = string.Format("<font size='9' color='Yellow'>{0}</font>", displayAndSoundData.AccountReceivable.ToString("#0.00"));
            }
            catch (Exception ex)
            {
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }

            // Checked after the try, so this flag forces the Default menu even when building the
            // status data failed.
            if (displayAndSoundData.IsLcdDefaultMsg)
            {
                lcdData.MenuId = (int)enumLcdMenuId.Default;
            }
            displayAndSoundData.LcdDisplayData = lcdData;
            #endregion
        }
        /// <summary>
        /// Replace works on the whole string, so a tag repeated in the template is substituted at
        /// its first match and later matches find nothing left; an empty value removes the tag.
        /// </summary>
        private string ParseSoundPropertys(DisplayAndSoundData displayAndSoundData, string strSoundText)
        {
            string propertyValue = null;
            string strPropertyTag = null;
            MatchCollection mc = m_regexSoundPropertyArg.Matches(strSoundText);
            foreach (Match m in mc)
            {
                strPropertyTag = m.Groups[GROUP_NAME_ARG].Value;
                propertyValue = ParseSoundProperty(displayAndSoundData, strPropertyTag);
                strSoundText = strSoundText.Replace(m.Value, propertyValue);
            }

            return strSoundText;
        }
        /// <summary>
        /// Returns empty for every tag when no card extension matches the record's SealId, so all
        /// letter tags vanish from the text. The extension list is read again for each tag.
        /// </summary>
        private string ParseSoundProperty(DisplayAndSoundData displayAndSoundData, string strPropertyTag)
        {
            string strSoundProperty = string.Empty;

            List<OfflineDisplayAndSoundDataExtendCard> lstCardExtend = null;
            OfflineDisplayAndSoundDataExtendCard extend = null;

            lstCardExtend = m_DASManager.GetAllExtendCard();
            extend = lstCardExtend.Find(x => x.SealId == displayAndSoundData.SealId);
            if (extend == null)
            {
                return strSoundProperty;
            }

            switch (strPropertyTag)
            {
                // Uses the holiday greeting while the current time is inside a holiday, otherwise
                // the time-of-day greeting.
                case "d":
                    strSoundProperty = GetSoundPropertyHoliday();
                    if (string.IsNullOrWhiteSpace(strSoundProperty))
                    {
                        strSoundProperty = GetSoundPropertyGreeting();
                    }
                    break;
                case "c":
                    // The plate with its [h1][n1] prefix is added only when the card extension
                    // asks for it.
                    if (extend.NeedCarNum)
                    {
                        strSoundProperty = "[h1][n1]" + displayAndSoundData.Plate; ;
                    }
                    break;
                case "b":
                    strSoundProperty = extend.SealNamePlay;
                    break;
                // Every letter tag other than d, c and b yields the title when NeedHello is set.
                default:
                    if (extend.NeedHello)
                    {
                        strSoundProperty = extend.Title;
                    }
                    break;
            }
            return strSoundProperty;
        }
        /// <summary>
        /// Tags whose digits overflow int fail TryParse and stay in the text; numbers with no case
        /// log an error and are replaced with empty text.
        /// </summary>
        private string ParseSoundNumArgs(DisplayAndSoundData displayAndSoundData, string strSoundText)
        {
            string key = null;
            int keyIndex = 0;
            MatchCollection mc = m_regexSoundNumArg.Matches(strSoundText);
            foreach (Match m in mc)
            {
                if (int.TryParse(m.Groups[GROUP_NAME_ARG].Value, out keyIndex))
                {
                    key = ParseSoundNumArg(displayAndSoundData, keyIndex);
                    strSoundText = strSoundText.Replace(m.Value, key);
                }
            }
            return strSoundText;
        }
        private string ParseSoundNumArg(DisplayAndSoundData displayAndSoundData, int key)
        {
            // Stays empty for the keys left unassigned below (5, 6, 7, 9, 12, 13) and for tag 0
            // without a VirtualSlot.
            string result = string.Empty;

            switch (key)
            {
                case 0:
                    {
                        if (displayAndSoundData.VirtualSlot == null)
                        {
                            break;
                        }
                        // Counts calendar days including today: an end date of today gives 1, five
                        // days ahead gives 6, and three days past gives 3, because the sign is
                        // dropped for past dates.
                        DateTime d1 = displayAndSoundData.VirtualSlot.EndDate.Date;
                        DateTime d2 = DateTime.Now.Date;
                        double subVal = (d1 - d2).TotalDays;
                        if (subVal >= 0)
                        {
                            subVal = Math.Abs(subVal) + 1;
                        }
                        else
                        {
                            subVal = Math.Abs(subVal);
                        }
                        result = "[n2]" + subVal.ToString();
                    }
                    break;
                case 1:
                    result = "[n2]" + displayAndSoundData.Fees.ToString();
                    break;
                case 2:
                    result = "[n2]" + displayAndSoundData.Derate.ToString();
                    break;
                case 3:
                    result = "[n2]" + displayAndSoundData.Benefit.ToString();
                    break;
                case 4:
                    result = "[n2]" + displayAndSoundData.AccountReceivable.ToString();
                    break;
                case 5:
                    break;
                case 6:
                    break;
                case 7:
                    break;
                case 9:
                    break;
				case 10:
                     // Unlike the money amounts, this value gets no [n2] prefix.
                     result=displayAndSoundData.AbsolveMinute.ToString();
                        break;
				case 11:
                    // The stay-time text already carries its own [n2] markers.
                    result = this.GetStayTimes(displayAndSoundData.EnterTime, displayAndSoundData.OutTime);
						break;
				case 12:
					break;
				case 13:
						break;
				case 14:
						// The clock is read when the template is parsed, e.g. 14:05:09.
						result = System.DateTime.Now.ToString("HH:mm:ss");
						break;
				case 15:
    						result = "[h1][n1]" + displayAndSoundData.Plate;
							break;
				case 22:
						// A fixed text rather than a value from the record.
						result = "捷停车";
						break;
                default:
                    EnvironmentInfo.Log.WriteErrorLog(string.Format("无法解析此语音编号：‘{0}’；在UCDisplayAndSoundData.ParseSoundNumArg()", key));
                    break;
            }
            return result;
        }
        /// <summary>
        /// 从参数入场时间到出场时间的停车时长
        /// </summary>
        /// <returns></returns>
        private String GetStayTimes(DateTime startTime, DateTime endTime)
        {
            // A larger unit is written once it is reached, even as zero, while seconds are
            // appended only when non-zero: 1 day and 5 minutes gives [n2]1天[n2]0小时[n2]5分钟, and 90
            // seconds gives [n2]1分钟[n2]30秒.
            TimeSpan ts = endTime.Subtract(startTime);
            String tmpStr = "";
            // Equal or reversed times give zero seconds rather than a negative duration.
            if (endTime <= startTime)
            {
                return tmpStr = "[n2]0秒";
            }
            if (ts.Days > 0)
            {
                tmpStr = string.Format("[n2]{0}天[n2]{1}小时[n2]{2}分钟", ts.Days, ts.Hours, ts.Minutes);
                if (ts.Seconds > 0)
                {
                    tmpStr += string.Format("[n2]{0}秒", ts.Seconds);
                }
            }
            else if (ts.Hours > 0)
            {
                tmpStr = string.Format("[n2]{0}小时[n2]{1}分钟", ts.Hours, ts.Minutes);
                if (ts.Seconds > 0)
                {
                    tmpStr += string.Format("[n2]{0}秒", ts.Seconds);
                }
            }
            else if (ts.Minutes > 0)
            {
                tmpStr = string.Format("[n2]{0}分钟", ts.Minutes, ts.Seconds);
                if (ts.Seconds > 0)
                {
                    tmpStr += string.Format("[n2]{0}秒", ts.Seconds);
                }
            }
            else
            {
                tmpStr = string.Format("[n2]{0}秒", ts.Seconds);
            }
            return tmpStr;
        }
        /// <summary>
        /// 按当前时段获取对应的问候语
        /// </summary>
        /// <returns></returns>
        private String GetSoundPropertyGreeting()
        {
            DisplayAndSoundData dasData = null;
            //560－早上好   561－下午好  562－晚上好  565－中午好，如果找不到就默认为560
            int ChangingId = 560;
            // Hour bands are 6–10, 11–12 and 13–17, and every other hour, including midnight to 5,
            // goes to the last branch.
            if ((DateTime.Now.Hour >= 6) && ((DateTime.Now.Hour) < 11))
            {
                ChangingId = 560;
            }
            else if ((DateTime.Now.Hour >= 11) && (DateTime.Now.Hour < 13))
            {
                ChangingId = 565;
            }
            else if ((DateTime.Now.Hour >= 13) && DateTime.Now.Hour < 18)
            {
                ChangingId = 561;
            }
            else
            {
                ChangingId = 562;
            }
            // Only the list read with false is searched, with no default-list fallback, so a
            // missing entry gives an empty greeting.
            dasData = m_DASManager.GetAllBasicData(false).Find(p => (int)p.ChangingId == ChangingId);
            if (dasData != null)
            {
                return dasData.Sound;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 当前处于节假日时段内时，返回节假日问候语
        /// </summary>
        /// <returns></returns>
        private String GetSoundPropertyHoliday()
        {
            // Both bounds are exclusive, and when holiday periods overlap the first match in the
            // list wins.
            OfflineDisplayAndSoundDataExtendHoliday extend = m_DASManager.GetAllExtendHoliday().Find(p => ((p.StartDateDtm < DateTime.Now) && (p.EndDateDtm > DateTime.Now)));
            if (extend != null)
            {
                return extend.Hello;
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取本地基础数据
        /// </summary>
        /// <returns></returns>
        public List<DisplayAndSoundData> GetDisplayAndSoundData()
        {
            // false selects the same list that FillDisplayAndSoundData searches first.
            return m_DASManager.GetAllBasicData(false);
        }
        /// <summary>
        /// 获取离线扩展数据信息
        /// </summary>
        /// <returns></returns>
        public List<OfflineDisplayAndSoundDataExtendCard> GetOfflineDisplayAndSoundDataExtendCard()
        {
            return m_DASManager.GetAllExtendCard();
        }
        /// <summary>
        /// 获取离线扩展数据信息
        /// </summary>
        /// <returns></returns>
        public List<OfflineDisplayAndSoundDataExtendHoliday> GetOfflineDisplayAndSoundDataExtendHoliday()
        {
            return m_DASManager.GetAllExtendHoliday();
        }
        /// <summary>
        /// 添加本地基础数据
        /// </summary>
        /// <param name="basicData">准备入库的数据集</param>
        /// <returns></returns>
        public int AddBasicData(DisplayAndSoundData basicData)
        {
            // Returns the manager's result unchanged; no checks are made here.
            return m_DASManager.AddBasicData(basicData);
        }
        /// <summary>
        /// 添加卡类扩展数据
        /// </summary>
        /// <returns></returns>
        public int AddExtendCard(OfflineDisplayAndSoundDataExtendCard extendCard)
        {
            return m_DASManager.AddExtendCard(extendCard);
        }
        /// <summary>
        /// 添加节假日扩展数据
        /// </summary>
        /// <returns></returns>
        public int AddExtendHoliday(OfflineDisplayAndSoundDataExtendHoliday extendHoliday)
        {
            return m_DASManager.AddExtendHoliday(extendHoliday);
        }


        /// <summary>
        /// 删除卡类扩展数据
        /// </summary>
        /// <returns></returns>
        public int DeleteExtendCard()
        {
            // Takes no filter, so what gets removed is decided entirely by the manager.
            return m_DASManager.DeleteExtendCard();
        }
        /// <summary>
        /// 删除节假日扩展数据
        /// </summary>
        /// <returns></returns>
        public int DeleteExtendHoliday()
        {
            return m_DASManager.DeleteExtendHoliday();
        }
    }
}
