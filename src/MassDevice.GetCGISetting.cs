/*
 * Logs in to a device's embedded web interface through a hosted browser control. It then walks the
 * device's configuration pages and clicks their submit buttons, so that each resulting request
 * path is stored in szSrcCGISetting. The login stage fills whatever password form the entry page
 * shows, may run a password change and a re-login, and checks the outcome with CheckLoginStatus
 * before anything is recorded. Each click sets bProcessing and pumps messages with DoEvents until
 * that flag is cleared outside this method; szUri is then read as the captured request, and
 * wPortIndex tracks the next free slot. iMode selects the entry page, how per-port pages are
 * reached and which extra page groups are recorded.
 */
using System;
using mshtml;

namespace MaterialDesignDemo
{
    public partial class MassDevice : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Returns 4 when the login status check fails or when slot 1 holds a login.cgi path,
        /// otherwise 0. Besides the array it sets iGetCGIMaxNum, may set iGetNetInfoCGIIndex, and
        /// in mode 3 may set iGetIOSetCGIIndex and in mode 1 szSrcCGIAPSetting. Modes 2 and 3 share
        /// the dio.html entry page and the same credential pair, and any iMode other than 1, 2 or 3
        /// follows the config1.html path.
        /// </summary>
        public ushort GetCGISetting(string sSrcDeviceIP, short iMode)
        {
            
            string sNav;
            mshtml.IHTMLElementCollection objForms;
            mshtml.HTMLDocument doc;
            mshtml.IHTMLElement objOldPWD;
            mshtml.IHTMLElement objNewPWD1;
            mshtml.IHTMLElement objNewPWD2;
            mshtml.IHTMLElement objSubmit;
            string Old_login_pw;
            string New_login_pw;
            string sNav_login_pw;
            // wPortIndex is a shared field. It is reset to 0 before the recording passes, and each
            // capture writes to slot wPortIndex + 1, so slot 0 stays reserved for the login
            // request.
            wPortIndex = 1;
            bProcessing = true;
            szDeviceIP = sSrcDeviceIP;
            szSrcCGIAPSetting = "";
            // Every slot starts as null, so a page whose button is never found leaves its slot
            // null rather than holding a path from an earlier run.
            System.Array.Clear(szSrcCGISetting, 0, MAXCGISETTING);
            // Modes other than 2 and 3 submit the lowercase credential and change it to the
            // capitalised one; modes 2 and 3 swap the two. sNav_login_pw keeps the mode's default
            // even when a user password overrides Old_login_pw below.
            Old_login_pw = "admin";
            New_login_pw = "Admin";
            sNav_login_pw = Old_login_pw;
            if (iMode == 2 || iMode == 3)
            {
                Old_login_pw = "Admin";
                New_login_pw = "admin";
                sNav_login_pw = Old_login_pw;
            }
            // A non-empty user password replaces only Old_login_pw, which feeds the login request,
            // the plain login form and the new-password fields of the change request.
            if (sGetUserPassword != "")
            {
                Old_login_pw = sGetUserPassword;
            }
            // Slot 0 is preset to the login request so that it is still filled when the entry page
            // shows no password field; otherwise it is overwritten at the end of the login stage.
            szSrcCGISetting[0] = "login.cgi?webpwd=" + Old_login_pw + "&Submit=Submit";
            // The change request authenticates with New_login_pw and sets both new-password fields
            // to Old_login_pw, which reverses the change the form submits below. With a user
            // password set, the device ends on that password instead of the mode's default.
            sNav = "chgpwd.cgi?webpwd=" + New_login_pw + "&newpwd1=" + Old_login_pw + "&newpwd2=" + Old_login_pw + "&Submit=Submit";
            // The entry page depends on iMode, and it is the page whose password fields are read
            // below.
            if (iMode == 1)
            {
                WbSrcNavigate("http://" + sSrcDeviceIP + "/configAP.html", 10000);
            }
            else if (iMode == 2 || iMode == 3)
            {
                WbSrcNavigate("http://" + sSrcDeviceIP + "/dio.html", 10000);
            }
            else
            {
                WbSrcNavigate("http://" + sSrcDeviceIP + "/config1.html", 10000);
            }
            // This fixed two-second pause is the only wait for the entry page, so the lookups
            // below read whatever document is loaded by then.
            MassDevice.Delay(2000);
            mshtml.HTMLDocument loginDoc;
            // Each lookup takes the first element with that name or id. A page with webpwd alone
            // is handled as a plain login form, and one that also has newpwd1 is handled as a
            // password-change form.
            loginDoc = (HTMLDocument)this.WbDevicePage.Document;
            objOldPWD = (mshtml.IHTMLElement)loginDoc.all.item("webpwd", 0);
            objNewPWD1 = (mshtml.IHTMLElement)loginDoc.all.item("newpwd1", 0);
            objNewPWD2 = (mshtml.IHTMLElement)loginDoc.all.item("newpwd2", 0);
            objSubmit = (mshtml.IHTMLElement)loginDoc.all.item("Submit", 0);
            if (objOldPWD != null)
            {
                // With newpwd1 present, both new-password fields get New_login_pw and webpwd gets
                // the mode's default. newpwd2 is optional and is filled only if found.
                if (objNewPWD1 != null)
                {
                    objNewPWD1.setAttribute("value", New_login_pw, 1);
                    if (objNewPWD2 != null)
                    {
                        objNewPWD2.setAttribute("value", New_login_pw, 1);
                    }
                    // The current-password field gets sNav_login_pw, not the user password, on
                    // this change-form path.
                    objOldPWD.setAttribute("value", sNav_login_pw, 1);
                    bProcessing = true;
                    objSubmit.click();
                    wPortIndex = 0;
                    // The loop exits only when bProcessing is cleared outside this method.
                    // DoEvents keeps the browser control's events running meanwhile, and if the
                    // flag is never cleared the method does not return.
                    while (bProcessing)
                    {
                        MassDevice.DoEvents();
                    }
                    // After the form submission, the change request restores the credential and
                    // the login request from slot 0 logs in with it. Each navigation is followed
                    // by a two-second pause.
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/" + sNav, 10000);
                    MassDevice.Delay(2000);
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/" + szSrcCGISetting[0], 10000);
                    MassDevice.Delay(2000);
                }
                else
                {
                    // Plain login form: the submitted password is Old_login_pw, which already
                    // includes any user password, and no change requests follow.
                    objOldPWD.setAttribute("value", Old_login_pw, 1);
                    objSubmit.click();
                    wPortIndex = 0;
                    bProcessing = true;
                    while (bProcessing)
                    {
                        MassDevice.DoEvents();
                    }
                    MassDevice.Delay(2000);
                }
                szSrcCGISetting[0] = szUri.Substring(8 + szDeviceIP.Length);
            }
            ushort u16LoginStatus = 0;
            CheckLoginStatus((HTMLDocument)this.WbDevicePage.Document, ref u16LoginStatus);
            // Only status 2 lets recording go on. A status of 0 or 1 shows the password warning in
            // the shared snackbar and returns 4; any other value returns 4 without a message.
            if (u16LoginStatus <= 1)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                return 4;
            }
            else if (u16LoginStatus != 2)
            {
                return 4;
            }
            // Slots 1 to gwGetMaxPortNum hold the per-port submits, with 1-based port n going to
            // slot n. A port whose page has no Submit element leaves its slot null while the index
            // still advances.
            wPortIndex = 0;
            while (wPortIndex < gwGetMaxPortNum)
            {
                // Mode 1 addresses ports by query string and the default mode by page name. Modes
                // 2 and 3 navigate nowhere here and reuse the document already loaded.
                if (iMode == 1)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/config.html?port=" + (wPortIndex + 1).ToString(), 10000);
                }
                else if (iMode != 2 && iMode != 3)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/config" + (wPortIndex + 1).ToString() + ".html", 10000);
                }
                // For per-port pages, gi32_SubmitDelayMs takes the place of the fixed two-second
                // pause used elsewhere.
                MassDevice.Delay(gi32_SubmitDelayMs);
                doc = (HTMLDocument)this.WbDevicePage.Document;
                objSubmit = (mshtml.IHTMLElement)(doc.all.item("Submit", 0));
                // The wait after a click runs only when a Submit element exists, so a missing
                // element costs only the delay.
                if (objSubmit != null)
                {
                    bProcessing = true;
                    objSubmit.click();
                    while (bProcessing)
                    {
                        MassDevice.DoEvents();
                    }
                    // The first port's capture fills slot 1, which is the slot checked for
                    // login.cgi at the end.
                    szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                }
                wPortIndex++;
            }
            // Mode 2 appends page groups after the port slots in a fixed order: three dio.html
            // buttons, two on stklt1.html, one from each of stklt2 to stklt8, and four on
            // mqtt.html, for at most 16 slots. This order decides which slot each page lands in.
            if (iMode == 2)
            {
                // Each pass navigates to the page again, so every click starts from a fresh copy
                // of it. It then counts the inputs whose value is "Update Settings" and clicks the
                // k-th one (0-based). If the page has fewer than k + 1 such buttons, nothing is
                // recorded and wPortIndex does not move, so later captures shift down.
                for (int k = 0; k < 3; k++)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/dio.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            // A capture writes to slot wPortIndex + 1 and then advances the index;
                            // the break ends the scan so that one pass records at most one click.
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            // Only matching buttons advance the count, so k counts among "Update
                            // Settings" buttons, not among all inputs.
                            supportReadCount++;
                        }
                    }
                }
                // stklt1.html contributes its first two buttons, unlike the later stklt pages.
                for (int k = 0; k < 2; k++)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/stklt1.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
                // On stklt2 to stklt8, the k = 0 pass finds the first button and breaks without
                // clicking, and the k = 1 pass clicks the second. Each of these seven pages
                // therefore yields one slot, taken from its second button.
                for (int k1 = 2; k1 <= 8; k1++)
                {
                    for (int k = 0; k < 2; k++)
                    {
                        WbSrcNavigate("http://" + sSrcDeviceIP + "/stklt" + k1 + ".html", 10000);
                        doc = (HTMLDocument)WbDevicePage.Document;
                        objForms = doc.getElementsByTagName("input");
                        int supportReadCount = 0;
                        foreach (mshtml.IHTMLElement objElement in objForms)
                        {
                            if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                            {
                                if (supportReadCount == k)
                                {
                                    bProcessing = true;
                                    if (k == 1)
                                    {
                                        objElement.click();
                                        while (bProcessing)
                                        {
                                            MassDevice.DoEvents();
                                        }
                                        szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                        wPortIndex++;
                                    }
                                    break;
                                };
                                supportReadCount++;
                            }
                        }
                    }
                }
                // mqtt.html is scanned for its first four "Update Settings" buttons in mode 2.
                for (int k = 0; k < 4; k++)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/mqtt.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
            }
            // Mode 3 appends its own groups: two dio.html buttons, one each on sync.html and
            // pwm.html, eight captures from each of pair2.html and pair3.html, and two on
            // mqtt.html. Then come mqdo.html and mqdi.html buttons, sized by the I/O totals, and
            // two on snmp.html.
            if (iMode == 3)
            {
                for (int k = 0; k < 2; k++)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/dio.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                // The second dio.html capture is the one whose slot is stored in
                                // iGetIOSetCGIIndex; when gwGetDIOMaxNum is 0, the index is -1
                                // instead. Example: with 4 ports, the first dio capture lands in
                                // slot 5 and this one in slot 6, so iGetIOSetCGIIndex becomes 6.
                                if (k == 1)
                                {
                                    if (gwGetDIOMaxNum > 0)
                                    {
                                        iGetIOSetCGIIndex = (short)(wPortIndex + 1);
                                    }
                                    else
                                    {
                                        iGetIOSetCGIIndex = -1;
                                    }
                                }
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
                // sync.html contributes only its first "Update Settings" button.
                for (int k = 0; k < 1; k++)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/sync.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
                // pwm.html likewise contributes only its first "Update Settings" button.
                for (int k = 0; k < 1; k++)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/pwm.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
                // The pair pages use button elements matched by their inner HTML: pair2.html by
                // "Submit 1-8" and pair3.html by "Submit 9-16". Since k only takes 0, the first
                // match on each page is used.
                for (int k1 = 2; k1 <= 3; k1++)
                {
                    for (int k = 0; k < 1; k++)
                    {
                        WbSrcNavigate("http://" + sSrcDeviceIP + "/pair" + k1 + ".html", 10000);
                        doc = (HTMLDocument)(WbDevicePage.Document);
                        objForms = doc.getElementsByTagName("button");
                        int supportReadCount = 0;
                        if (objForms != null)
                        {
                            foreach (mshtml.IHTMLElement objElement in objForms)
                            {
                                if (k1 == 2)
                                {
                                    if (objElement.innerHTML == "Submit 1-8")
                                    {
                                        if (supportReadCount == k)
                                        {
                                            Console.WriteLine("Btn Click 1-8");
                                            // These clicks are read from szNetCutUri rather than
                                            // szUri. ncRequest is installed before the click and
                                            // removed after a fixed three-second Delay, with no
                                            // bProcessing wait, and u16NetCutGetCGIIndex and
                                            // u16NetCutGetCGICount are reset to 0 and 8
                                            // beforehand.
                                            ncRequest.Install();
                                            u16NetCutGetCGIIndex = 0;
                                            u16NetCutGetCGICount = 8;
                                            objElement.click();
                                            Delay(3000);
                                            Console.WriteLine("Wait0");
                                            Console.WriteLine("Finish0");
                                            ncRequest.Uninstall();
                                            // The eight strings in szNetCutUri become slots
                                            // wPortIndex + 1 to wPortIndex + 8, each with its
                                            // first character dropped by Substring(1), and
                                            // wPortIndex then advances by 8. Example: with
                                            // wPortIndex at 10, the captures fill slots 11 to 18
                                            // and the index becomes 18.
                                            szSrcCGISetting[wPortIndex + 1] = szNetCutUri[0].Substring(1);
                                            szSrcCGISetting[wPortIndex + 2] = szNetCutUri[1].Substring(1);
                                            szSrcCGISetting[wPortIndex + 3] = szNetCutUri[2].Substring(1);
                                            szSrcCGISetting[wPortIndex + 4] = szNetCutUri[3].Substring(1);
                                            szSrcCGISetting[wPortIndex + 5] = szNetCutUri[4].Substring(1);
                                            szSrcCGISetting[wPortIndex + 6] = szNetCutUri[5].Substring(1);
                                            szSrcCGISetting[wPortIndex + 7] = szNetCutUri[6].Substring(1);
                                            szSrcCGISetting[wPortIndex + 8] = szNetCutUri[7].Substring(1);
                                            {
                                                wPortIndex += 8;
                                            }
                                            break;
                                        };
                                        supportReadCount++;
                                    }
                                }
                                else if(objElement.innerHTML == "Submit 9-16")
                                {
                                    // Same capture sequence as the "Submit 1-8" branch, applied to
                                    // the pair3.html button labelled "Submit 9-16".
                                    if (supportReadCount == k)
                                    {
                                        Console.WriteLine("Btn Click 9-16");
                                        ncRequest.Install();
                                        u16NetCutGetCGIIndex = 0;
                                        u16NetCutGetCGICount = 8;
                                        objElement.click();
                                        Delay(3000);
                                        Console.WriteLine("Wait1");
                                        Console.WriteLine("Finish1");
                                        ncRequest.Uninstall();
                                        szSrcCGISetting[wPortIndex + 1] = szNetCutUri[0].Substring(1);
                                        szSrcCGISetting[wPortIndex + 2] = szNetCutUri[1].Substring(1);
                                        szSrcCGISetting[wPortIndex + 3] = szNetCutUri[2].Substring(1);
                                        szSrcCGISetting[wPortIndex + 4] = szNetCutUri[3].Substring(1);
                                        szSrcCGISetting[wPortIndex + 5] = szNetCutUri[4].Substring(1);
                                        szSrcCGISetting[wPortIndex + 6] = szNetCutUri[5].Substring(1);
                                        szSrcCGISetting[wPortIndex + 7] = szNetCutUri[6].Substring(1);
                                        szSrcCGISetting[wPortIndex + 8] = szNetCutUri[7].Substring(1);
                                        {
                                            wPortIndex += 8;
                                        }
                                        break;
                                    };
                                    supportReadCount++;
                                }
                            }
                        }
                    }
                }
                // In mode 3, mqtt.html contributes two buttons, against four in mode 2.
                for (int k = 0; k < 2; k++)
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/mqtt.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
                // The number of mqdo.html buttons clicked is (gwGetDIOMaxNum + gwGetDOMaxNum) / 8
                // * 2 with integer division, and these buttons are matched on the value "Update".
                // Example: 8 DIO and 8 DO points give 16 / 8 * 2 = 4 passes, while a total under 8
                // gives 0 and the page is skipped.
                for (int k = 0; k < (gwGetDIOMaxNum + gwGetDOMaxNum) / 8 * 2; k++) //mqdo.html
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/mqdo.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
                // Same scheme for mqdi.html, sized by DIO plus DI points. 12 DIO and 4 DI give 16
                // / 8 * 2 = 4 passes, while 12 DIO and 0 DI give 12 / 8 * 2 = 2.
                for (int k = 0; k < (gwGetDIOMaxNum + gwGetDIMaxNum) / 8 * 2; k++) //mqdi.html
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/mqdi.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
                // snmp.html ends the mode 3 groups with its first two "Update Settings" buttons.
                for (int k = 0; k < 2; k++) //snmp.html
                {
                    WbSrcNavigate("http://" + sSrcDeviceIP + "/snmp.html", 10000);
                    doc = (HTMLDocument)WbDevicePage.Document;
                    objForms = doc.getElementsByTagName("input");
                    int supportReadCount = 0;
                    foreach (mshtml.IHTMLElement objElement in objForms)
                    {
                        if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                        {
                            if (supportReadCount == k)
                            {
                                bProcessing = true;
                                objElement.click();
                                while (bProcessing)
                                {
                                    MassDevice.DoEvents();
                                }
                                szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                                wPortIndex++;
                                break;
                            };
                            supportReadCount++;
                        }
                    }
                }
            }
            // network.html is recorded in every mode, after any mode-specific groups, from its
            // first two "Update Settings" buttons.
            for (int k = 0; k < 2; k++)
            {
                WbSrcNavigate("http://" + sSrcDeviceIP + "/network.html", 10000);
                doc = (HTMLDocument)this.WbDevicePage.Document;
                objForms = doc.getElementsByTagName("input");
                int supportReadCount = 0;
                foreach (mshtml.IHTMLElement objElement in objForms)
                {
                    if (objElement.getAttribute("Value") != null && objElement.getAttribute("Value") == "Update Settings")
                    {
                        if (supportReadCount == k)
                        {
                            bProcessing = true;
                            objElement.click();
                            while (bProcessing)
                            {
                                MassDevice.DoEvents();
                            }
                            szSrcCGISetting[wPortIndex + 1] = szUri.Substring(8 + szDeviceIP.Length);
                            // The slot of the first network capture is stored in
                            // iGetNetInfoCGIIndex. If that button is not found, the field keeps
                            // whatever value it held before.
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
            // iGetCGIMaxNum is the number of slots in use, counting slot 0. Example: 4 ports in
            // the default mode give wPortIndex 4 after the port loop and 6 after both network
            // captures, so iGetCGIMaxNum is 7, covering slots 0 to 6.
            iGetCGIMaxNum = System.Convert.ToInt16(wPortIndex + 1);
            // In mode 1, the access-point page's submit is captured into szSrcCGIAPSetting, kept
            // apart from the array and not counted in iGetCGIMaxNum. It stays empty if that page
            // has no Submit element.
            if (iMode == 1)
            {
                szSrcCGIAPSetting = "";
                WbSrcNavigate("http://" + sSrcDeviceIP + "/configAP.html", 10000);
                doc = (HTMLDocument)this.WbDevicePage.Document;
                objSubmit = (mshtml.IHTMLElement)(doc.all.item("Submit", 0));
                if (objSubmit != null)
                {
                    bProcessing = true;
                    objSubmit.click();
                    while (bProcessing)
                    {
                        MassDevice.DoEvents();
                    }
                    szSrcCGIAPSetting = szUri.Substring(8 + szDeviceIP.Length);
                }
            }

            // A slot 1 path containing login.cgi returns 4 even though recording has finished. A
            // null slot 1 makes the null-conditional comparison false, so that case falls through
            // to the return of 0.
            if (szSrcCGISetting[1]?.Contains("login.cgi") == true)
            {
                return 4;
            }

            return 0;
        }
    }
}
