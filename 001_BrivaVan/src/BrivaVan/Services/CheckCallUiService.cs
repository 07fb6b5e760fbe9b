/*
 * Picks the next pending check call from the punch response and turns its preTime, operationalTime
 * and postTime into button state and a countdown in seconds. Without punch data, a call list or a
 * matching call, an empty CheckCallUiInfo with a null CallList is returned, which
 * CheckCallNotification treats as nothing to schedule.
 */
using System;
using System.Linq;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Services
{
    public class CheckCallUiService : ICheckCallUiService
    {
        readonly IConfigurationManager _configurationManager;
        readonly IApplicationProperties _applicationProperties;
        readonly ITranslator _translator;

        public CheckCallUiService(IConfigurationManager configurationManager, IApplicationProperties applicationProperties, ITranslator translator)
        {
            _configurationManager = configurationManager;
            _applicationProperties = applicationProperties;
            _translator = translator;
        }
        public CheckCallUiInfo GetCheckCallUiInfo()
        {
            var checkCallUiInfo = new CheckCallUiInfo();
            if (_configurationManager.PunchResponseData?.DutyCallsReponse?.callList != null)
            {
                // A call qualifies if it is a CheckCall whose postTime is still in the future and
                // whose actualTime is missing or earlier than Constants.MINDATE_ONE_DAY; among
                // those, the earliest operationalTime wins.
                var nextCallList = _configurationManager.PunchResponseData.DutyCallsReponse.callList
                   .Where(a => a.postTime.ToUniversalTime() > DateTime.UtcNow && a.type == (int)CallType.CheckCall && (!a.actualTime.HasValue || a.actualTime.HasValue && a.actualTime < Constants.MINDATE_ONE_DAY))
                   .OrderBy(a => a.operationalTime)
                   .FirstOrDefault();

                if (nextCallList != null)
                {
                    checkCallUiInfo.CallList = nextCallList;
                    // Between preTime and operationalTime the call can be made early: green
                    // enabled button, countdown to operationalTime. Example: pre 10:00,
                    // operational 10:15, post 10:30, now 10:05 gives Due 600.
                    if (DateTime.UtcNow < nextCallList.operationalTime.ToUniversalTime() && DateTime.UtcNow > nextCallList.preTime.ToUniversalTime())
                    {
                        checkCallUiInfo.Due = (long)(nextCallList.operationalTime.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
                        checkCallUiInfo.DueText = _translator.GetValue("CheckCall");
                        checkCallUiInfo.EnableCheckCallButton = true;
                        checkCallUiInfo.CheckCallButtonColor = "#22B80E";
                        checkCallUiInfo.CheckCallDoneModified = false;
                        checkCallUiInfo.CheckCallButtonTextColor = _configurationManager.Config.ThemeColours.Main;
                    }
                    else if (DateTime.UtcNow >= nextCallList.operationalTime.ToUniversalTime() && DateTime.UtcNow < nextCallList.postTime.ToUniversalTime())
                    {
                        // From operationalTime until postTime the call is due: orange-red button
                        // with white text, countdown to postTime; at 10:20 in the example Due is
                        // 600.
                        checkCallUiInfo.Due = (long)(nextCallList.postTime.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
                        checkCallUiInfo.DueText = _translator.GetValue("CheckCall");
                        checkCallUiInfo.EnableCheckCallButton = true;
                        checkCallUiInfo.CheckCallButtonColor = "#FF4500";
                        checkCallUiInfo.CheckCallButtonTextColor = "#FFFFFF";
                        checkCallUiInfo.CheckCallDoneModified = false;
                    }
                    else
                    {
                        // Otherwise the time is at or before preTime: the button is disabled with
                        // a fully transparent colour, the countdown runs to operationalTime, and
                        // CheckCallDone is reset with CheckCallDoneModified flagging that change.
                        checkCallUiInfo.Due = (long)(nextCallList.operationalTime.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
                        checkCallUiInfo.DueText = _translator.GetValue("Due");
                        checkCallUiInfo.EnableCheckCallButton = false;
                        checkCallUiInfo.CheckCallButtonColor = "#00FFFFFF";
                        checkCallUiInfo.CheckCallButtonTextColor = _configurationManager.Config.ThemeColours.Main;
                        checkCallUiInfo.CheckCallDoneModified = true;
                        checkCallUiInfo.CheckCallDone = false;
                    }
                }
            }
            return checkCallUiInfo;
        }
    }
}
