/*
 * Defines two enumerations whose members carry Chinese Description attributes as display labels.
 * enumBaseColor lists LED screen color modes (single color, dual color, seven-color, full color),
 * and enumShowTextLX lists 39 text display effects. Members are identified only by their integer
 * values, and the Description text is the only place that says what each one means.
 */
using LorlaDex.Entities.EnterOutManage.Screen;
using System;
using System.ComponentModel;

namespace LorlaDex.Infrastructures.Plugins.Screen
{
    /// <summary>
    /// LED屏幕配置
    /// </summary>
    public enum enumBaseColor
    {
        /// <summary>
        /// Numbering starts at 1, so default(enumBaseColor), which is 0, matches no named member.
        /// </summary>
        [Description("单基色")]
        Single = 1,
        [Description("双基色")]
        Double = 2,
        [Description("七彩")]
        Seven = 3,
        [Description("全彩")]
        All = 4
    }

    /// <summary>
    /// Member names only repeat the integer value, e.g. Show17 = 17, and the effect itself (here
    /// left-right cut-in) is given solely by the Description. Names and values match for every
    /// member from Show0 to Show38.
    /// </summary>
    public enum enumShowTextLX
    {
        [Description("静止")]
        Show0 = 0,
        [Description("随机显示")]
        Show1 = 1,
        [Description("左移")]
        Show2 = 2,
        [Description("右移")]
        Show3 = 3,
        [Description("上移")]
        Show4 = 4,
        [Description("下移")]
        Show5 = 5,
        /// <summary>
        /// Values 6 to 9 are the continuous counterparts of the single moves at 2 to 5, in the same
        /// left, right, up, down order.
        /// </summary>
        [Description("连续左移")]
        Show6 = 6,
        [Description("连续右移")]
        Show7 = 7,
        [Description("连续上移")]
        Show8 = 8,
        [Description("连续下移")]
        Show9 = 9,
        [Description("闪烁")]
        Show10 = 10,
        [Description("激光字(向上)")]
        Show11 = 11,
        [Description("激光字(向下)")]
        Show12 = 12,
        [Description("激光字(向左)")]
        Show13 = 13,
        [Description("激光字(向右)")]
        Show14 = 14,
        [Description("水平交叉拉幕")]
        Show15 = 15,
        [Description("上下交叉拉幕")]
        Show16 = 16,
        [Description("左右切入")]
        Show17 = 17,
        [Description("上下切入")]
        Show18 = 18,
        [Description("左覆盖")]
        Show19 = 19,
        [Description("右覆盖")]
        Show20 = 20,
        [Description("上覆盖")]
        Show21 = 21,
        [Description("下覆盖")]
        Show22 = 22,
        [Description("水平百叶(左右)")]
        Show23 = 23,
        [Description("水平百叶(右左)")]
        Show24 = 24,
        [Description("垂直百叶(上下)")]
        Show25 = 25,
        [Description("垂直百叶(下上)")]
        Show26 = 26,
        [Description("左右对开")]
        Show27 = 27,
        [Description("上下对开")]
        Show28 = 28,
        [Description("左右闭合")]
        Show29 = 29,
        [Description("上下闭合")]
        Show30 = 30,
        [Description("向左拉伸")]
        Show31 = 31,
        [Description("向右拉伸")]
        Show32 = 32,
        [Description("向上拉伸")]
        Show33 = 33,
        [Description("向下拉伸")]
        Show34 = 34,
        [Description("分散向左拉伸")]
        Show35 = 35,
        [Description("分散向右拉伸")]
        Show36 = 36,
        [Description("冒泡")]
        Show37 = 37,
        [Description("下雪")]
        Show38 = 38
    }

}
