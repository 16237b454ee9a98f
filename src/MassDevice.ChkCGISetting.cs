/*
 * Drives the embedded browser WbDesDevicePage through a device's web pages to log in, then records
 * the request path and query that each settings form submits, one form at a time. It logs in, or
 * on a change-password form sets a new password first, and checks the result with
 * CheckLoginStatus. It then clicks each port's Submit button and, depending on iMode, chosen
 * Update buttons on further pages. Most clicks wait in a DoEvents loop until bProcessing is
 * cleared and then read szChkUri, storing the part after the host in szChkCGISetting at slot
 * wPortIndex + 1. The filled count goes to iGetCGIMaxNum, and the method returns 0 on success or 4
 * when login or the capture check fails.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using mshtml;
using Brushes = System.Windows.Media.Brushes;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using PackIcon = MaterialDesignThemes.Wpf.PackIcon;

namespace MaterialDesignDemo
{
    public partial class MassDevice : UserControl, IComponentConnector
    {
        /// <summary>
        /// Returns 0 when login succeeded and slot 1 does not hold a login.cgi request, otherwise
        /// 4. iMode picks the page set: 1 uses configAP.html and config.html?port=N, 2 and 3 start
        /// from dio.html and add their own pages, and any other value uses configN.html. Results
        /// are left in the shared fields szChkCGISetting, szChkCGIAPSetting, iGetCGIMaxNum and
        /// iGetNetInfoCGIIndex rather than returned.
        /// </summary>
        public ushort ChkCGISetting(string sDesDeviceIP, short iMode)
        {
            // wPortIndex and bProcessing are shared with the code that records each submitted
            // request, so they are set before any navigation starts; wPortIndex is reset to 0
            // again before the port captures.
            wPortIndex = 1;
            bProcessing = true;
            szDeviceIP = sDesDeviceIP;

            //Clear previous content
            szChkCGIAPSetting = "";
            // Clears MAXCGISETTING entries so slots not refilled in this run read as null, which
            // the null-tolerant check on slot 1 at the end relies on.
            Array.Clear(szChkCGISetting, 0, MAXCGISETTING);

            // The login uses Old_login_pw and the change-password form sets New_login_pw; modes 2
            // and 3 swap the two values, and sNav_login_pw keeps whichever default applies.
            string Old_login_pw = "admin";
            string New_login_pw = "Admin";
            string sNav_login_pw = Old_login_pw;
            if (iMode == 2 || iMode == 3)
            {
                Old_login_pw = "Admin";
                New_login_pw = "admin";
                sNav_login_pw = Old_login_pw;
            }

            // A stored user password replaces only Old_login_pw. sNav_login_pw keeps the default,
            // so the change-password form is still filled with the default current password, while
            // login.cgi and chgpwd.cgi use the stored one.
            if (sGetUserPassword != "")
            {
                Old_login_pw = sGetUserPassword;
            }

            // Slot 0 starts as a login request built from Old_login_pw and is replaced by the
            // captured login address once a login form is found.
            szChkCGISetting[0] = "login.cgi?webpwd=" + Old_login_pw + "&Submit=Submit";
            // In the change-password request, webpwd carries New_login_pw and both newpwd fields
            // carry Old_login_pw. This is the reverse of how the form fields are filled below.
            string sNav = "chgpwd.cgi?webpwd=" + New_login_pw + "&newpwd1=" + Old_login_pw + "&newpwd2=" + Old_login_pw + "&Submit=Submit";

            //Go Login
            if (iMode == 1)
            {
                // Mode 1 opens configAP.html, modes 2 and 3 open dio.html and any other mode opens
                // config1.html; the page that loads is where the login form is looked up.
                WbDesNavigate("http://" + szDeviceIP + "/configAP.html", 10000u);
            }
            else if (iMode == 2)
            {
                WbDesNavigate("http://" + szDeviceIP + "/dio.html", 10000u);
            }  
            else if (iMode == 3)
            {
                WbDesNavigate("http://" + szDeviceIP + "/dio.html", 10000u);
            }
            else
            {
                WbDesNavigate("http://" + szDeviceIP + "/config1.html", 10000u);
            }

            // Waits two seconds so that the document read below belongs to the newly loaded page.
            Delay(2000);

            HTMLDocument loginDoc = (HTMLDocument)WbDesDevicePage.Document;
            // Looks up the form controls by name. Any of them may be null, and which ones are
            // present decides the login path.
            IHTMLElement objOldPWD = loginDoc.all.item("webpwd", 0);
            IHTMLElement objNewPWD1 = loginDoc.all.item("newpwd1", 0);
            IHTMLElement objNewPWD2 = loginDoc.all.item("newpwd2", 0);
            IHTMLElement objSubmit = loginDoc.all.item("Submit", 0);

            // Without a webpwd field no login is attempted and slot 0 keeps the built login.cgi
            // request; CheckLoginStatus then judges the page as it is.
            if (objOldPWD != null)
            {
                // A newpwd1 field marks a change-password form: both new fields get New_login_pw
                // and the current-password field gets sNav_login_pw.
                if (objNewPWD1 != null)
                {
                    objNewPWD1.setAttribute("value", New_login_pw);
                    if (objNewPWD2 != null)
                    {
                        objNewPWD2.setAttribute("value", New_login_pw);
                    }

                    objOldPWD.setAttribute("value", sNav_login_pw);
                    bProcessing = true;
                    objSubmit.click();
                    wPortIndex = 0;
                    // Spins the message loop until bProcessing turns false. Nothing in this method
                    // clears it, so the wait ends only through a handler run inside DoEvents, and
                    // it has no timeout here.
                    while (bProcessing)
                    {
                        DoEvents();
                    }

                    // After the form submit, requests chgpwd.cgi and then login.cgi directly, two
                    // seconds apart.
                    WbDesNavigate("http://" + szDeviceIP + "/" + sNav, 10000u);
                    Delay(2000);
                    WbDesNavigate("http://" + szDeviceIP + "/" + szChkCGISetting[0], 10000u);
                    Delay(2000);
                }
                else
                {
                    // On a plain login form only the password is filled, with Old_login_pw, which
                    // is the stored user password when one is set.
                    objOldPWD.setAttribute("value", Old_login_pw);
                    objSubmit.click();
                    wPortIndex = 0;
                    bProcessing = true;
                    while (bProcessing)
                    {
                        DoEvents();
                    }

                    // Adds a further two-second pause after the capture, before the page is
                    // checked.
                    Delay(2000);
                }

                szChkCGISetting[0] = szChkUri.Substring(8 + szDeviceIP.Length);
            }



            ushort loginStatus = 0;
            // CheckLoginStatus reads the current page and writes its result through the ref
            // argument. Only 2 continues; 0 and 1 show a warning, and anything above 2 falls
            // through to the final return 4.
            CheckLoginStatus((HTMLDocument)WbDesDevicePage.Document, ref loginStatus);

            // Shows the localized Message_Set_password_exception text on the main window snackbar,
            // using the warning brush, before failing.
            if (loginStatus <= 1)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                return 4;
            }

            if (loginStatus == 2)
            {
                HTMLDocument doc;
                wPortIndex = 0;
                // In the port pass, slots 1 to gwGetMaxPortNum get one capture per port in port
                // order. Port N lands in slot N because the store index is wPortIndex + 1.
                while (wPortIndex < gwGetMaxPortNum)
                {
                    // Modes 2 and 3 navigate nowhere here, so each of their iterations reuses the
                    // page that is already loaded.
                    if (iMode == 1)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/config.html?port=" + (wPortIndex + 1).ToString(), 10000u);
                    }
                    else if (iMode != 2 && iMode != 3)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/config" + (wPortIndex + 1) + ".html", 10000u);
                    }

                    // Re-reads the document after each navigation, because the earlier reference
                    // belongs to the previous page.
                    doc = (HTMLDocument)WbDesDevicePage.Document;
                    objSubmit = doc.all.item("Submit", 0);
                    // If the page has no Submit control the slot stays null, but wPortIndex still
                    // advances, so later ports keep their own slots.
                    if (objSubmit != null)
                    {
                        bProcessing = true;
                        objSubmit.click();
                        while (bProcessing)
                        {
                            DoEvents();
                        }

                        szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                    }

                    wPortIndex++;
                }

                // From here on each capture is appended at wPortIndex + 1 and wPortIndex then
                // grows, so the order of these page loops fixes which slot each setting lands in.
                if (iMode == 2)
                {
                    // Pattern used by the loops below: the page is reloaded on each pass, and pass
                    // k clicks the (k+1)-th input whose Value is "Update Settings" in document
                    // order. Here passes 0 to 2 submit the first three such buttons on dio.html.
                    // If a page has fewer buttons than passes, that pass clicks nothing and adds
                    // no slot.
                    for (short k = 0; k < 3; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/dio.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        // supportReadCount counts only matching buttons, so inputs without a
                        // matching Value do not shift which one is clicked.
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // On stklt1.html the first two Update Settings buttons are submitted.
                    for (short k = 0; k < 2; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/stklt1.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // On pages stklt2.html to stklt8.html, pass k = 0 leaves at the first match
                    // without clicking. Only the second button of each page is submitted, giving
                    // one slot per page and seven in all.
                    for (short k1 = 2; k1 <= 8; k1++)
                    {
                        for (short k = 0; k < 2; k++)
                        {
                            WbDesNavigate("http://" + szDeviceIP + "/stklt" + k1 + ".html", 10000u);
                            doc = (HTMLDocument)WbDesDevicePage.Document;
                            IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                            ushort supportReadCount = 0;
                            foreach (IHTMLElement objElement in objForms)
                            {
                                if (objElement == null || !(objElement.getAttribute("Value") == "Update Settings"))
                                {
                                    continue;
                                }

                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    // bProcessing is set before the pass check, so on pass 0 the
                                    // loop breaks with the flag set and nothing clicked.
                                    if (k != 1)
                                    {
                                        break;
                                    }

                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // On mqtt.html the first four Update Settings buttons are submitted in mode 2.
                    for (short k = 0; k < 4; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqtt.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }
                }

                // Mode 3 page set. These loops follow the same reload-and-click-the-k-th-button
                // pattern as mode 2.
                if (iMode == 3)
                {
                    // On dio.html the first two Update Settings buttons are submitted.
                    for (short k = 0; k < 2; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/dio.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // sync.html and then pwm.html each submit only their first Update Settings
                    // button.
                    for (short k = 0; k < 1; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/sync.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    for (short k = 0; k < 1; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/pwm.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // On pair2.html and pair3.html, a button whose inner HTML is "Submit 1-8"
                    // (page 2) or "Submit 9-16" (page 3) is clicked once. The eight results are
                    // read from szNetCutUri instead of szChkUri.
                    for (short k1 = 2; k1 <= 3; k1++)
                    {
                        for (short k = 0; k < 1; k++)
                        {
                            WbDesNavigate("http://" + szDeviceIP + "/pair" + k1 + ".html", 10000u);
                            doc = (HTMLDocument)WbDesDevicePage.Document;
                            IHTMLElementCollection objForms = doc.getElementsByTagName("button");
                            ushort supportReadCount = 0;
                            // The page is skipped when no button collection comes back.
                            if (objForms != null)
                            {
                                foreach (IHTMLElement objElement in objForms)
                                {
                                    if (k1 == 2)
                                    {
                                        if (objElement.innerHTML == "Submit 1-8")
                                        {
                                            if (supportReadCount == k)
                                            {
                                                Console.WriteLine("Btn Click 1-8");
                                                // ncRequest is installed only around this click and
                                                // uninstalled afterwards. The index and count are
                                                // set to 0 and 8 before each click, matching the
                                                // eight entries read back below.
                                                ncRequest.Install();
                                                u16NetCutGetCGIIndex = 0;
                                                u16NetCutGetCGICount = 8;
                                                objElement.click();
                                                // Waits a fixed three seconds rather than on
                                                // bProcessing. If bNetCutProcessing is still true
                                                // after that, the counters are reset and the button
                                                // is clicked once more, with another three-second
                                                // wait.
                                                Delay(3000);
                                                if (bNetCutProcessing)
                                                {
                                                    u16NetCutGetCGIIndex = 0;
                                                    u16NetCutGetCGICount = 8;
                                                    objElement.click();
                                                    Delay(3000);
                                                }

                                                Console.WriteLine("Wait0");
                                                Console.WriteLine("Finish0");
                                                ncRequest.Uninstall();
                                                // Copies szNetCutUri[0] to [7] into the next eight
                                                // slots, dropping the first character of each, then
                                                // moves wPortIndex past all eight. With wPortIndex
                                                // at 20, for example, the entries land in slots 21
                                                // to 28 and wPortIndex becomes 28.
                                                szChkCGISetting[wPortIndex + 1] = szNetCutUri[0].Substring(1);
                                                szChkCGISetting[wPortIndex + 2] = szNetCutUri[1].Substring(1);
                                                szChkCGISetting[wPortIndex + 3] = szNetCutUri[2].Substring(1);
                                                szChkCGISetting[wPortIndex + 4] = szNetCutUri[3].Substring(1);
                                                szChkCGISetting[wPortIndex + 5] = szNetCutUri[4].Substring(1);
                                                szChkCGISetting[wPortIndex + 6] = szNetCutUri[5].Substring(1);
                                                szChkCGISetting[wPortIndex + 7] = szNetCutUri[6].Substring(1);
                                                szChkCGISetting[wPortIndex + 8] = szNetCutUri[7].Substring(1);
                                                wPortIndex += 8;
                                                break;
                                            }

                                            supportReadCount++;
                                        }
                                    }
                                    else if (objElement.innerHTML == "Submit 9-16")
                                    {
                                        // The same sequence as the 1-8 button, for the "Submit
                                        // 9-16" button on pair3.html.
                                        if (supportReadCount == k)
                                        {
                                            Console.WriteLine("Btn Click 9-16");
                                            ncRequest.Install();
                                            u16NetCutGetCGIIndex = 0;
                                            u16NetCutGetCGICount = 8;
                                            objElement.click();
                                            Delay(3000);
                                            if (bNetCutProcessing)
                                            {
                                                u16NetCutGetCGIIndex = 0;
                                                u16NetCutGetCGICount = 8;
                                                objElement.click();
                                                Delay(3000);
                                            }

                                            Console.WriteLine("Wait1");
                                            Console.WriteLine("Finish1");
                                            ncRequest.Uninstall();
                                            szChkCGISetting[wPortIndex + 1] = szNetCutUri[0].Substring(1);
                                            szChkCGISetting[wPortIndex + 2] = szNetCutUri[1].Substring(1);
                                            szChkCGISetting[wPortIndex + 3] = szNetCutUri[2].Substring(1);
                                            szChkCGISetting[wPortIndex + 4] = szNetCutUri[3].Substring(1);
                                            szChkCGISetting[wPortIndex + 5] = szNetCutUri[4].Substring(1);
                                            szChkCGISetting[wPortIndex + 6] = szNetCutUri[5].Substring(1);
                                            szChkCGISetting[wPortIndex + 7] = szNetCutUri[6].Substring(1);
                                            szChkCGISetting[wPortIndex + 8] = szNetCutUri[7].Substring(1);
                                            wPortIndex += 8;
                                            break;
                                        }

                                        supportReadCount++;
                                    }
                                }
                            }
                        }
                    }

                    // On mqtt.html only the first two Update Settings buttons are submitted in
                    // mode 3.
                    for (short k = 0; k < 2; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqtt.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // mqdo.html uses buttons whose Value is "Update". The pass count is
                    // (gwGetDIOMaxNum + gwGetDOMaxNum) / 8 * 2 with integer division: 8 + 8 gives
                    // 16 / 8 * 2 = 4 passes, 8 + 4 gives 12 / 8 = 1 and so 2 passes, and a total
                    // under 8 gives none.
                    for (short k = 0; k < (ushort)(gwGetDIOMaxNum + gwGetDOMaxNum) / 8 * 2; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqdo.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // mqdi.html uses the same formula with gwGetDIMaxNum in place of the output
                    // count; 8 + 16, for example, gives 24 / 8 * 2 = 6 passes.
                    for (short k = 0; k < (ushort)(gwGetDIOMaxNum + gwGetDIMaxNum) / 8 * 2; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqdi.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }

                    // On snmp.html the first two Update Settings buttons are submitted.
                    for (short k = 0; k < 2; k++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/snmp.html", 10000u);
                        doc = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                        ushort supportReadCount = 0;
                        foreach (IHTMLElement objElement in objForms)
                        {
                            if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    objElement.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex++;
                                    break;
                                }

                                supportReadCount++;
                            }
                        }
                    }
                }

                // Every mode that reaches this point ends with network.html and its first two
                // Update Settings buttons.
                for (short k = 0; k < 2; k++)
                {
                    WbDesNavigate("http://" + szDeviceIP + "/network.html", 10000u);
                    doc = (HTMLDocument)WbDesDevicePage.Document;
                    IHTMLElementCollection objForms = doc.getElementsByTagName("input");
                    ushort supportReadCount = 0;
                    foreach (IHTMLElement objElement in objForms)
                    {
                        if (objElement != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    DoEvents();
                                }

                                szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                // Records the slot of the first network capture in
                                // iGetNetInfoCGIIndex, so that slot can be found however many
                                // slots the mode added before it.
                                if (k == 0)
                                {
                                    iGetNetInfoCGIIndex = (short)(wPortIndex + 1);
                                }

                                wPortIndex++;
                                break;
                            }

                            supportReadCount++;
                        }
                    }
                }

                // wPortIndex is the last filled slot index, so the count includes slot 0. For
                // example, 4 ports in the default mode fill slots 1 to 4, and network.html adds
                // slots 5 and 6, making iGetNetInfoCGIIndex 5 and iGetCGIMaxNum 7.
                iGetCGIMaxNum = Convert.ToInt16(wPortIndex + 1);
                // Mode 1 also captures the configAP.html Submit request. It is kept in
                // szChkCGIAPSetting, apart from the array and outside the count above.
                if (iMode == 1)
                {
                    szChkCGIAPSetting = "";
                    WbDesNavigate("http://" + szDeviceIP + "/configAP.html", 10000u);
                    doc = (HTMLDocument)WbDesDevicePage.Document;
                    objSubmit = doc.all.item("Submit", 0);
                    if (objSubmit != null)
                    {
                        bProcessing = true;
                        objSubmit.click();
                        while (bProcessing)
                        {
                            DoEvents();
                        }

                        szChkCGIAPSetting = szChkUri.Substring(8 + szDeviceIP.Length);
                    }
                }

                // A login.cgi request in slot 1 makes the run report failure; the ?. with == true
                // lets a null slot pass. Slot 1 is the first port, or, when gwGetMaxPortNum is 0,
                // the first page capture that followed.
                if (szChkCGISetting[1]?.Contains("login.cgi") == true)
                {
                    return 4;
                }

                // Login succeeded and slot 1 passed the check.
                return 0;
            }

            // Reached when CheckLoginStatus gives a value above 2.
            return 4;
        }

    }
}
