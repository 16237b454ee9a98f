/*
 * Pushes saved settings to a networked device through its web interface by driving the
 * WbDesDevicePage browser control. SetCGISetting loads the device's network page and asks
 * CheckLoginStatus whether it shows a password-change form, a login form or the network page, then
 * changes the password or logs in as needed. Once the network page is reached, it replays each
 * stored CGI request (the imported set when offline, the source set otherwise) and then the AP
 * request. It returns 4 if the network page is not reached, else 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using mshtml;
using System.Runtime.InteropServices;


namespace MaterialDesignDemo
{
    /// <summary>
    /// MassDevice.xaml 的交互逻辑
    /// </summary>
    /// 

    public partial class MassDevice : UserControl
    {
        public ushort SetCGISetting(string sDesDeviceIP, bool bOffline,Int16 iMode)
        {
            string szGotoPage = "";
            string szPassword = "admin",szOldPassword= "admin";
            Int16 i;

            // Modes 2 and 3 use a capitalised default for both the old and the new password.
            if (iMode == 2 || iMode == 3)
            {
                szOldPassword = "Admin";
                szPassword = "Admin";
            }

            // A user-supplied password replaces only the new/login password; the old password sent
            // to the change form keeps its default.
            if (sGetUserPassword != "")
                szPassword = sGetUserPassword;

            bProcessing = true;
            WbDesDevicePage.Navigate("http://" + sDesDeviceIP+ "/network.html");
            // Pumps UI messages until bProcessing becomes false, so the navigation can complete
            // while the window stays responsive.
            while (bProcessing)
            {
                DoEvents();
            }

            // Fixed two-second pause before the loaded document is inspected.
            Delay(2000);

            UInt16  uiRet = 0;

            CheckLoginStatus((mshtml.HTMLDocument)WbDesDevicePage.Document, ref uiRet);

            switch (uiRet)
            {
                case 2:
                    szGotoPage = "network.html";
                    break;
                case 1:
                    szGotoPage = "login.cgi?webpwd=" + szPassword + "&Submit=Submit";
                    break;
                // Password-change page: submit the old default and szPassword twice, then
                // re-check. A network page goes on to network.html, a login page logs in with the
                // new password, and anything else returns 4.
                case 0:
                    {
                        szGotoPage = "chgpwd.cgi?webpwd=" + szOldPassword + "&newpwd1=" + szPassword
                            + "&newpwd2=" + szPassword + "&Submit=Submit";

                        WbDesNavigate("http://" + sDesDeviceIP + "/" + szGotoPage, 10000);
                        Delay(2000);

                        uiRet = 0;
                        CheckLoginStatus((mshtml.HTMLDocument)WbDesDevicePage.Document, ref uiRet);
                        if (uiRet != 2)
                        {
                            if (uiRet == 1)
                            {
                                szGotoPage = "login.cgi?webpwd=" + szPassword + "&Submit=Submit";
                            }
                            else
                                return 4;
                        }
                        else
                            szGotoPage = "network.html";
                        break;
                    }
            }

            // Every path reaching here has set szGotoPage to either the login request or
            // network.html; this final check must land on the network page.
            WbDesNavigate("http://" + sDesDeviceIP + "/" + szGotoPage, 10000);
            Delay(2000);

            uiRet = 0;
            CheckLoginStatus((mshtml.HTMLDocument)WbDesDevicePage.Document, ref uiRet);
            if (uiRet != 2)
                return 4;

            // Starting at 1 means index 0 is never sent, and the net-info entry is skipped inside
            // the loop.
            for (i=1; i < iGetCGIMaxNum; i++)
            {
                if (i != iGetNetInfoCGIIndex)
                {
                    if (bOffline == true)
                    {
                        if (szImportCGISetting[i] != "")
                            WbDesNavigate("http://" + sDesDeviceIP + "/" + szImportCGISetting[i], 10000);

                        // The IO-set entry is navigated to a second time, and this happens even
                        // when its string is empty.
                        if (i == iGetIOSetCGIIndex)
                            WbDesNavigate("http://" + sDesDeviceIP + "/" + szImportCGISetting[i], 10000);
                    }
                    else
                    {
                        if (szSrcCGISetting[i] != "")
                            WbDesNavigate("http://" + sDesDeviceIP + "/" + szSrcCGISetting[i], 10000);

                        if (i == iGetIOSetCGIIndex)
                            WbDesNavigate("http://" + sDesDeviceIP + "/" + szSrcCGISetting[i], 10000);
                    }
                }
            }

            if (bOffline ==true)
            {
                if (szImportCGIAPSetting != "")
                {
                    WbDesNavigate("http://" + sDesDeviceIP + "/" + szImportCGIAPSetting, 10000);
                }
            }
            else
            {
                if (szSrcCGIAPSetting != "")
                {
                    WbDesNavigate("http://" + sDesDeviceIP + "/" + szSrcCGIAPSetting, 10000);
                }
            }
            return 0;
        }

        /// <summary>
        /// Classifies the loaded page by its form field names. With webpwd and newpwd1 present it
        /// gives 0 (change password), with webpwd alone 1 (login), and without webpwd 2 (network
        /// page). The result comes back through LoginMode; the returned value stays 0.
        /// </summary>
        public UInt16 CheckLoginStatus(HTMLDocument Doc, ref UInt16 LoginMode)
        {
            UInt16 uiRet = 0;
            IHTMLElement objElement;

            if ((IHTMLElement)Doc.all.item("webpwd", 0) != null)
            {
                objElement = (IHTMLElement)Doc.all.item("newpwd1",0);
                _ = (IHTMLElement)Doc.all.item("newpwd2", 0);

                if (objElement != null)
                {
                    //Change pass word page
                    LoginMode = 0;
                }
                else
                {
                    //Login page
                    LoginMode = 1;
                }
            }
            else
            {
                //network page
                LoginMode = 2;
            }
            return uiRet;
        }

    }





}
