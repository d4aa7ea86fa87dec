/*
 * A plain holder with no logic for plate, entry time, entry name, gray flag, credential number and
 * set-meal name.
 */
using System;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class AskEnterOpenGateViewInfo
    {
        public string Plate{ get; set; }
        public DateTime EnterTime { get; set; }
        public string EnterName { get; set; }
        public bool GrayFlag { get; set; }
        public string CredentialNo { get; set; }
        public string SetMealName { get; set; }
    }
}
