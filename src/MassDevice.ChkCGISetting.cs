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
        public ushort ChkCGISetting(string sDesDeviceIP, short iMode)
        {
            wPortIndex = 1;
            bProcessing = true;
            szDeviceIP = sDesDeviceIP;
            wPortIndex = 1;

            //Clear previous content
            szChkCGIAPSetting = "";
            Array.Clear(szChkCGISetting, 0, 64);

            string data = "admin";
            string text = "Admin";
            string text2 = data;
            if (iMode == 2 || iMode == 3)
            {
                data = "Admin";
                text = "admin";
                text2 = data;
            }

            if (sGetUserPassword != "")
            {
                data = sGetUserPassword;
            }

            szChkCGISetting[0] = "login.cgi?webpwd=" + data + "&Submit=Submit";
            string text3 = "chgpwd.cgi?webpwd=" + text + "&newpwd1=" + data + "&newpwd2=" + data + "&Submit=Submit";

            //Go Login
            if (iMode == 1)
            {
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

            Delay(2000);

            HTMLDocument hTMLDocument = (HTMLDocument)WbDesDevicePage.Document;
            IHTMLElement hTMLElement = hTMLDocument.all.item("webpwd", 0);
            IHTMLElement hTMLElement2 = hTMLDocument.all.item("newpwd1", 0);
            IHTMLElement hTMLElement3 = hTMLDocument.all.item("newpwd2", 0);
            IHTMLElement hTMLElement4 = hTMLDocument.all.item("Submit", 0);

            if (hTMLElement != null)
            {
                if (hTMLElement2 != null)
                {
                    hTMLElement2.setAttribute("value", text);
                    if (hTMLElement3 != null)
                    {
                        hTMLElement3.setAttribute("value", text);
                    }

                    hTMLElement.setAttribute("value", text2);
                    bProcessing = true;
                    hTMLElement4.click();
                    wPortIndex = 0;
                    while (bProcessing)
                    {
                        DoEvents();
                    }

                    WbDesNavigate("http://" + szDeviceIP + "/" + text3, 10000u);
                    Delay(2000);
                    WbDesNavigate("http://" + szDeviceIP + "/" + szChkCGISetting[0], 10000u);
                    Delay(2000);
                }
                else
                {
                    hTMLElement.setAttribute("value", data);
                    hTMLElement4.click();
                    wPortIndex = 0;
                    bProcessing = true;
                    while (bProcessing)
                    {
                        DoEvents();
                    }

                    Delay(2000);
                }

                szChkCGISetting[0] = szChkUri.Substring(8 + szDeviceIP.Length);
            }



            ushort loginStatus = 0;
            CheckLoginStatus((HTMLDocument)WbDesDevicePage.Document, ref loginStatus);

            if (loginStatus <= 1)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue((FindResource("Message_Set_password_exception")).ToString());
                return 4;
            }

            if (loginStatus == 2)
            {
                HTMLDocument hTMLDocument2;
                wPortIndex = 0;
                while (wPortIndex < gwGetMaxPortNum)
                {
                    if (iMode == 1)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/config.html?port=" + (wPortIndex + 1).ToString(), 10000u);
                    }
                    else if (iMode != 2 && iMode != 3)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/config" + (wPortIndex + 1) + ".html", 10000u);
                    }

                    hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                    IHTMLElement hTMLElement5 = hTMLDocument2.all.item("Submit", 0);
                    if (hTMLElement5 != null)
                    {
                        bProcessing = true;
                        hTMLElement5.click();
                        while (bProcessing)
                        {
                            DoEvents();
                        }

                        szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                    }

                    wPortIndex++;
                }

                if (iMode == 2)
                {
                    for (short num3 = 0; num3 < 3; num3++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/dio.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection = hTMLDocument2.getElementsByTagName("input");
                        ushort num4 = 0;
                        foreach (IHTMLElement item in hTMLElementCollection)
                        {
                            if (item != null && item.getAttribute("Value") == "Update Settings")
                            {
                                if (num4 == num3)
                                {
                                    bProcessing = true;
                                    item.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num4++;
                            }
                        }
                    }

                    for (short num5 = 0; num5 < 2; num5++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/stklt1.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection2 = hTMLDocument2.getElementsByTagName("input");
                        ushort num6 = 0;
                        foreach (IHTMLElement hTMLElement6 in hTMLElementCollection2)
                        {
                            if (hTMLElement6 != null && hTMLElement6.getAttribute("Value") == "Update Settings")
                            {
                                if (num6 == num5)
                                {
                                    bProcessing = true;
                                    hTMLElement6.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num6++;
                            }
                        }
                    }

                    for (short num7 = 2; num7 <= 8; num7++)
                    {
                        for (short num8 = 0; num8 < 2; num8++)
                        {
                            WbDesNavigate("http://" + szDeviceIP + "/stklt" + num7 + ".html", 10000u);
                            hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                            IHTMLElementCollection hTMLElementCollection3 = hTMLDocument2.getElementsByTagName("input");
                            ushort num9 = 0;
                            foreach (IHTMLElement hTMLElement7 in hTMLElementCollection3)
                            {
                                if (hTMLElement7 == null || !(hTMLElement7.getAttribute("Value") == "Update Settings"))
                                {
                                    continue;
                                }

                                if (num9 == num8)
                                {
                                    bProcessing = true;
                                    if (num8 != 1)
                                    {
                                        break;
                                    }

                                    hTMLElement7.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num9++;
                            }
                        }
                    }

                    for (short num10 = 0; num10 < 4; num10++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqtt.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection4 = hTMLDocument2.getElementsByTagName("input");
                        ushort num11 = 0;
                        foreach (IHTMLElement hTMLElement8 in hTMLElementCollection4)
                        {
                            if (hTMLElement8 != null && hTMLElement8.getAttribute("Value") == "Update Settings")
                            {
                                if (num11 == num10)
                                {
                                    bProcessing = true;
                                    hTMLElement8.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num11++;
                            }
                        }
                    }
                }

                if (iMode == 3)
                {
                    for (short num12 = 0; num12 < 2; num12++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/dio.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection5 = hTMLDocument2.getElementsByTagName("input");
                        ushort num13 = 0;
                        foreach (IHTMLElement item2 in hTMLElementCollection5)
                        {
                            if (item2 != null && item2.getAttribute("Value") == "Update Settings")
                            {
                                if (num13 == num12)
                                {
                                    bProcessing = true;
                                    item2.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num13++;
                            }
                        }
                    }

                    for (short num14 = 0; num14 < 1; num14++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/sync.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection6 = hTMLDocument2.getElementsByTagName("input");
                        ushort num15 = 0;
                        foreach (IHTMLElement hTMLElement9 in hTMLElementCollection6)
                        {
                            if (hTMLElement9 != null && hTMLElement9.getAttribute("Value") == "Update Settings")
                            {
                                if (num15 == num14)
                                {
                                    bProcessing = true;
                                    hTMLElement9.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num15++;
                            }
                        }
                    }

                    for (short num16 = 0; num16 < 1; num16++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/pwm.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection7 = hTMLDocument2.getElementsByTagName("input");
                        ushort num17 = 0;
                        foreach (IHTMLElement hTMLElement10 in hTMLElementCollection7)
                        {
                            if (hTMLElement10 != null && hTMLElement10.getAttribute("Value") == "Update Settings")
                            {
                                if (num17 == num16)
                                {
                                    bProcessing = true;
                                    hTMLElement10.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num17++;
                            }
                        }
                    }

                    for (short num18 = 2; num18 <= 3; num18++)
                    {
                        for (short num19 = 0; num19 < 1; num19++)
                        {
                            WbDesNavigate("http://" + szDeviceIP + "/pair" + num18 + ".html", 10000u);
                            hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                            IHTMLElementCollection hTMLElementCollection8 = hTMLDocument2.getElementsByTagName("button");
                            ushort num20 = 0;
                            if (hTMLElementCollection8 != null)
                            {
                                foreach (IHTMLElement item3 in hTMLElementCollection8)
                                {
                                    if (num18 == 2)
                                    {
                                        if (item3.innerHTML == "Submit 1-8")
                                        {
                                            if (num20 == num19)
                                            {
                                                Console.WriteLine("Btn Click 1-8");
                                                ncRequest.Install();
                                                u16NetCutGetCGIIndex = 0;
                                                u16NetCutGetCGICount = 8;
                                                item3.click();
                                                Delay(3000);
                                                if (bNetCutProcessing)
                                                {
                                                    u16NetCutGetCGIIndex = 0;
                                                    u16NetCutGetCGICount = 8;
                                                    item3.click();
                                                    Delay(3000);
                                                }

                                                Console.WriteLine("Wait0");
                                                Console.WriteLine("Finish0");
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

                                            num20++;
                                        }
                                    }
                                    else if (item3.innerHTML == "Submit 9-16")
                                    {
                                        if (num20 == num19)
                                        {
                                            Console.WriteLine("Btn Click 9-16");
                                            ncRequest.Install();
                                            u16NetCutGetCGIIndex = 0;
                                            u16NetCutGetCGICount = 8;
                                            item3.click();
                                            Delay(3000);
                                            if (bNetCutProcessing)
                                            {
                                                u16NetCutGetCGIIndex = 0;
                                                u16NetCutGetCGICount = 8;
                                                item3.click();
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

                                        num20++;
                                    }
                                }
                            }
                        }
                    }

                    for (short num21 = 0; num21 < 2; num21++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqtt.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection9 = hTMLDocument2.getElementsByTagName("input");
                        ushort num22 = 0;
                        foreach (IHTMLElement hTMLElement11 in hTMLElementCollection9)
                        {
                            if (hTMLElement11 != null && hTMLElement11.getAttribute("Value") == "Update Settings")
                            {
                                if (num22 == num21)
                                {
                                    bProcessing = true;
                                    hTMLElement11.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num22++;
                            }
                        }
                    }

                    for (short num23 = 0; num23 < (ushort)(gwGetDIOMaxNum + gwGetDOMaxNum) / 8 * 2; num23++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqdo.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection10 = hTMLDocument2.getElementsByTagName("input");
                        ushort num24 = 0;
                        foreach (IHTMLElement hTMLElement12 in hTMLElementCollection10)
                        {
                            if (hTMLElement12 != null && hTMLElement12.getAttribute("Value") == "Update")
                            {
                                if (num24 == num23)
                                {
                                    bProcessing = true;
                                    hTMLElement12.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num24++;
                            }
                        }
                    }

                    for (short num25 = 0; num25 < (ushort)(gwGetDIOMaxNum + gwGetDIMaxNum) / 8 * 2; num25++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/mqdi.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection11 = hTMLDocument2.getElementsByTagName("input");
                        ushort num26 = 0;
                        foreach (IHTMLElement hTMLElement13 in hTMLElementCollection11)
                        {
                            if (hTMLElement13 != null && hTMLElement13.getAttribute("Value") == "Update")
                            {
                                if (num26 == num25)
                                {
                                    bProcessing = true;
                                    hTMLElement13.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num26++;
                            }
                        }
                    }

                    for (short num27 = 0; num27 < 2; num27++)
                    {
                        WbDesNavigate("http://" + szDeviceIP + "/snmp.html", 10000u);
                        hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                        IHTMLElementCollection hTMLElementCollection12 = hTMLDocument2.getElementsByTagName("input");
                        ushort num28 = 0;
                        foreach (IHTMLElement hTMLElement14 in hTMLElementCollection12)
                        {
                            if (hTMLElement14 != null && hTMLElement14.getAttribute("Value") == "Update Settings")
                            {
                                if (num28 == num27)
                                {
                                    bProcessing = true;
                                    hTMLElement14.click();
                                    while (bProcessing)
                                    {
                                        DoEvents();
                                    }

                                    szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                    wPortIndex = (ushort)(wPortIndex + 1);
                                    break;
                                }

                                num28++;
                            }
                        }
                    }
                }

                for (short num29 = 0; num29 < 2; num29++)
                {
                    WbDesNavigate("http://" + szDeviceIP + "/network.html", 10000u);
                    hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                    IHTMLElementCollection hTMLElementCollection13 = hTMLDocument2.getElementsByTagName("input");
                    ushort num30 = 0;
                    foreach (IHTMLElement hTMLElement15 in hTMLElementCollection13)
                    {
                        if (hTMLElement15 != null && hTMLElement15.getAttribute("Value") == "Update Settings")
                        {
                            if (num30 == num29)
                            {
                                bProcessing = true;
                                hTMLElement15.click();
                                while (bProcessing)
                                {
                                    DoEvents();
                                }

                                szChkCGISetting[wPortIndex + 1] = szChkUri.Substring(8 + szDeviceIP.Length);
                                if (num29 == 0)
                                {
                                    iGetNetInfoCGIIndex = (short)(wPortIndex + 1);
                                }

                                wPortIndex = (ushort)(wPortIndex + 1);
                                break;
                            }

                            num30++;
                        }
                    }
                }

                iGetCGIMaxNum = Convert.ToInt16(wPortIndex + 1);
                if (iMode == 1)
                {
                    szChkCGIAPSetting = "";
                    WbDesNavigate("http://" + szDeviceIP + "/configAP.html", 10000u);
                    hTMLDocument2 = (HTMLDocument)WbDesDevicePage.Document;
                    IHTMLElement hTMLElement16 = hTMLDocument2.all.item("Submit", 0);
                    if (hTMLElement16 != null)
                    {
                        bProcessing = true;
                        hTMLElement16.click();
                        while (bProcessing)
                        {
                            DoEvents();
                        }

                        szChkCGIAPSetting = szChkUri.Substring(8 + szDeviceIP.Length);
                    }
                }

                if (szChkCGISetting[1]?.Contains("login.cgi") == true)
                {
                    return 4;
                }

                return 0;
            }

            return 4;
        }

    }
}
