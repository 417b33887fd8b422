/*
 * Keeps the app's shared device state and turns it into command frames for the device.
 * InitiDevMess builds a fresh device model from the DeviceDt row of a product id. The Get/Set…Data
 * methods walk the current model in CSysMess.Dm and queue AmFunBuild frames, in a fixed order, for
 * the caller to send. BuildPreset and BuildMcuPreset copy parts of CSysMess.Dm into array-based
 * preset objects, and TbCurrPreset and TbCurrMcuPreset write such objects back by position. The
 * rest name outputs from the localized text table, convert delay units, pack 16 bits, find a
 * control's page and start BLE scanning; DeviceDt and OutSetDt must be loaded before the methods
 * that query them run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using DevOpt;
using static DevOpt.BleOpt;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Runtime.InteropServices;

namespace AppUi
{
    /// <summary>
    /// A static class, so every property below is one process-wide value shared by all pages that
    /// read or set it.
    /// </summary>
    public static class AppCommon
    {
        public static MainPage MainPage { get; set; }

        public static float NewX{ get; set; } //拖动文本框x坐标

        public static float NewY{ get; set; }  //拖动文本框y坐标

        public static bool LrLink { get; set; }   //左右声道联动
        /// <summary>
        /// Sixteen colours; entries 1 and 8 have the same RGB value, so only the index tells them
        /// apart.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color[] ColorList = new Color[ ] //自定义颜色数组
        {
            Colors.Green, Color.FromRgb(103,165,216), Color.FromRgb(192, 0,192), Colors.Red,
            Color.FromRgb(156,116,132),Color.FromRgb(145,230,232), Color.FromRgb(255,192,255),Color.FromRgb( 185,244,45),
            Color.FromRgb( 103,165,216), Colors.Gold ,  Color.FromRgb( 238,106,167) ,
            Color.FromRgb(13,124,207), Color.FromRgb(100,50,50),  Color.FromRgb(150,100,10) , Color.FromRgb(200,20,150), Color.FromRgb(40,80,200)
        }; //自定义颜色数组

        /// <summary>
        /// Rows carry a chn key such as Out0 plus Site, Side, Spk and text columns;
        /// FindOtherChannel searches it and RefreshOutMode writes into it.
        /// </summary>
        public static DataTable OutSetDt{ get; set; }  // 存储输出配置的datatable

        /// <summary>
        /// One row per product id in the proid column; several methods here select the current
        /// device's row and split its comma- and pipe-separated columns.
        /// </summary>
        public static DataTable DeviceDt { get; set; } // 存储设备装载框的dataatble

        public static DataTable SpkSetDt { get; set; } // 存储音箱选择框的dataatble

        public static DevPreset TempPreset { get; set; } //存储临时预置数据

        public static DevPreset Preset { get; set; }  //存储预置数据

        public static McuPreset McuPreset { get; set; }  //设备MCU预置数据

        public static McuPreset TempMcu { get; set; }  //设备临时MCU预置数据
        /// <summary>
        /// 初始化当前设备配置
        /// </summary>
        /// <param name="proId">设备项目</param>
        public static DevMess InitiDevMess(UInt16 proId)
        {
            // Any exception in the parsing below, such as an empty DeviceDt, a short list or a
            // non-numeric entry, is caught and turns into null, the same result as an unknown
            // proId.
            try
            {
                int devNum = DeviceDt.Rows.Count;
                string devId = DeviceDt.Rows[0]["proid"].ToString();
                DataRow[] rows = DeviceDt.Select($"proid='{proId}'");
                if (rows.Length == 0)
                    return null;
                // outnum sets how many OutN entries every per-channel dictionary gets; each comma
                // list read below must have at least that many items.
                int outChnNum = int.Parse(rows[0]["outnum"].ToString());
                DevMess dm = new DevMess();
                dm.ChGainList = new Dictionary<string, P_Gain>();
                dm.DelayList = new Dictionary<string, P_Delay>();
                dm.DelayMode = new P_DelayMode();
                dm.DevInfo = new M_Info();
                dm.DevPw = new M_Pw();
                dm.Fctr = new M_Fc();
                dm.AsternVol = new M_AsternVol();
                dm.HpList = new Dictionary<string, P_Hlp>();
                dm.InSrc = new M_InSrc();
                dm.InSrc.InSrc1=1;   //本机音源
                dm.SrcAtten = new M_SrcAtten();
                dm.LpList = new Dictionary<string, P_Hlp>();
                dm.MainGain = new M_Gain();
                dm.MixList = new Dictionary<string, Dictionary<string, P_Mix>>();
                dm.NoiseGate = new M_NoiseGate();
                dm.OutModeList = new Dictionary<string, P_OutMode>();
                dm.PstInfo = new P_Info();
                dm.RemDelay = new M_RemDelay();
                dm.EqList = new Dictionary<string, Dictionary<int, P_Eq>>();
                dm.BoosterList = new Dictionary<byte, M_Booster>();
                // PstNames and PstPws are sized from PstInfo.Valids, which must hold at least 16
                // entries for the naming loop at the end; otherwise the index error also ends in
                // null.
                dm.PstNames = new string[dm.PstInfo.Valids.Length];
                dm.PstPws = new string[dm.PstInfo.Valids.Length];
                dm.SrcVols = new M_SrcVols();
                dm.SrcVols.Vols = new short[10];
                dm.LmtStaList = new Dictionary<string, M_State>();
                dm.LimitList = new Dictionary<string, P_Limit>();
                dm.ClipList = new Dictionary<string, M_Clip>();
                dm.InClipStaList = new Dictionary<byte, M_State>();
                dm.ChVolList = new Dictionary<string, M_Vol>();
                dm.Vol = new M_Vol();
                dm.SubVol = new M_SubVol();
                dm.InEqEff = new P_EqEff();
                dm.PhaseAngList = new Dictionary<string, P_PhaseAng>();
                for (int i = 0; i < dm.SrcVols.Vols.Length; i++)
                {
                    dm.SrcVols.Vols[i] = 0;
                }
                // The hfc, hbp, htype, lfc, lbp, ltype, site, side and spk columns are comma lists
                // indexed by output channel, so item i configures Out{i}.
                string[] hpFcList = rows[0]["hfc"].ToString().Split(',');
                string[] hpBpList = rows[0]["hbp"].ToString().Split(',');
                string[] hpTypeList = rows[0]["htype"].ToString().Split(',');

                string[] lpFcList= rows[0]["lfc"].ToString().Split(',');
                string[] lpBpList = rows[0]["lbp"].ToString().Split(',');
                string[] lpTypeList = rows[0]["ltype"].ToString().Split(',');

                string ngThd = rows[0]["ngthd"].ToString(); //NG 阈值

                dm.NoiseGate.Thd = Convert.ToInt16(ngThd);

                string[] siteList = rows[0]["site"].ToString().Split(',');
                string[] sdList = rows[0]["side"].ToString().Split(',');
                string[] spkList = rows[0]["spk"].ToString().Split(',');
                // eqch names the EQ channels, eqcount gives the band count per name, eqfc holds
                // one frequency per band index shared by every channel, and eqq is a single Q used
                // for all bands.
                string[] eqKeys = rows[0]["eqch"].ToString().Split(',');
                string[] chFc = rows[0]["eqfc"].ToString().Split(',');
                string chq= rows[0]["eqq"].ToString();
                string[] chCount= rows[0]["eqcount"].ToString().Split(',');
                string lmtThd = rows[0]["thd"].ToString();
                string atk= rows[0]["atk"].ToString();
                string rel= rows[0]["rel"].ToString();
                // Builds one entry per output, keyed Out0, Out1, …; the limiter attack, threshold
                // and release come from single values, so all outputs start with the same limit
                // settings.
                for (int i = 0; i < outChnNum; i++)
                {
                    string chnKey = "Out" + i;
                    dm.ChGainList.Add(chnKey, new P_Gain());
                    dm.DelayList.Add(chnKey, new P_Delay());
                    dm.HpList.Add(chnKey, new P_Hlp() { Bypass=Convert.ToByte(hpBpList[i]),Fc= Convert.ToUInt16(hpFcList[i]),Type= Convert.ToByte(hpTypeList[i]) });
                    dm.LpList.Add(chnKey, new P_Hlp() { Bypass = Convert.ToByte(lpBpList[i]), Fc = Convert.ToUInt16(lpFcList[i]),Type=Convert.ToByte(lpTypeList[i]) });
                    dm.OutModeList.Add(chnKey, new P_OutMode() { Site = Convert.ToByte(siteList[i]), Side = Convert.ToByte(sdList[i]), Spk = Convert.ToByte(spkList[i]) });
                    dm.LimitList.Add(chnKey, new P_Limit() { Attack = Convert.ToInt16(atk), Thrd = Convert.ToInt16(lmtThd), Release = Convert.ToInt16(rel) });
                    dm.ClipList.Add(chnKey, new M_Clip());
                    dm.ChVolList.Add(chnKey, new M_Vol());
                    dm.PhaseAngList.Add(chnKey, new P_PhaseAng());
                    dm.LmtStaList.Add(chnKey, new M_State());
                }

                // Each EQ channel gets bands keyed 0..count-1; for example eqcount "10,8" with
                // eqch "In,Out0" gives In bands 0–9 and Out0 bands 0–7, both taking their
                // frequencies from the start of eqfc.
                for (int i = 0; i < eqKeys.Length; i++)  //通道数据初始化
                {
                    Dictionary<int, P_Eq> dicP = new Dictionary<int, P_Eq>();
                    // chCount must have at least as many entries as eqKeys.
                    int count = Convert.ToInt32(chCount[i]);
                    for (int j = 0; j < count; j++)
                    {
                        P_Eq pEq = new P_Eq();
                        pEq.Fc = Convert.ToUInt16(chFc[j]);
                        pEq.Q = Convert.ToInt16(chq);
                        pEq.Type = 0;
                        pEq.Bypass = 0;
                        dicP.Add(j,pEq);
                    }
                    dm.EqList.Add(eqKeys[i], dicP);
                }

                // btkeys is a comma list of byte keys; each becomes both the booster's Index and
                // its dictionary key, so a repeated key throws and the method returns null.
                foreach (string key in rows[0]["btkeys"].ToString().Split(','))
                {
                    M_Booster booster = new M_Booster();
                    booster.Index = Convert.ToByte(key);
                    dm.BoosterList.Add(Convert.ToByte(key), booster);
                }
                string[] inSrcCh = rows[0]["insrc"].ToString().Split(','); //输入源通道

                // mix entries take the form "a|b"; both parts must parse or the catch returns
                // null.
                string[] mixCh = rows[0]["mix"].ToString().Split(',');
                Dictionary<byte, int> chIndexDic = new Dictionary<byte, int>();
                foreach (string ch in mixCh)
                {
                    string[] parts = ch.Split('|');
                    chIndexDic.Add(Convert.ToByte(parts[0]), Convert.ToInt16(parts[1]));
                }
                int inChnNum = int.Parse(rows[0]["innum"].ToString());
                // Creates a gain cell for every output/input pair, Out{i} → In{j}, so the matrix
                // is outnum × innum with every P_Mix at its default.
                for (int i = 0; i < outChnNum; i++)
                {
                    string chnKey = "Out" + i;
                    Dictionary<string, P_Mix> dic= new Dictionary<string, P_Mix>();
                    for (int j=0;j< inChnNum;j++)
                    {
                        string inChnKey = "In" + j;
                        P_Mix mix = new P_Mix();
                        string key = chnKey + "-" + inChnKey;
                        dic.Add(inChnKey,mix);
                    }
                    dm.MixList.Add(chnKey,dic);
                }
                dm.InClipStaList.Add(0, new M_State());
                dm.InClipStaList.Add(1, new M_State());
                dm.DevName = rows[0]["devname"].ToString();
                dm.DevUnit= rows[0]["unit"].ToString();
                // Names presets 0 and 1 by their number and the rest "memory 1" to "memory 14";
                // for example i = 2 gives "memory 1" and i = 15 gives "memory 14".
                for (int i = 0; i < 16; i++)
                {
                    if (i <= 1)
                    {
                        dm.PstNames[i] = i.ToString();
                    }
                    else
                    {
                        dm.PstNames[i] = $"memory {i - 1}";
                    }
                }

                // Only entry 0 gets a value here; the other entries stay null.
                dm.PstPws[0] = "";
                return dm;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 获取设备所有数据
        /// </summary>
        /// <param name="pindex">预置ID</param>
        /// <returns></returns>
        public static Queue<byte[]> GetDevAllData(byte pindex)
        {
            // frame is passed by ref and reassigned by each build call before it is queued.
            Queue<byte[]> frames = new Queue<byte[]>();
            byte[] frame = null;

            // Frames are queued in the order the reads should go out: preset info and Pw first,
            // then per-preset delay, EQ, gain and filters, then mixer, noise gate, attenuation,
            // limiter and input EQ effect.
            AmFunBuild.PstInfoGet(CSysMess.Dm.DevInfo.ProId, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.PwGet(CSysMess.Dm.DevInfo.ProId, false, ref frame);
            frames.Enqueue(frame);

            // Counts are cast to byte, so each list is expected to hold no more than 255 entries.
            AmFunBuild.ChDelayMultiGet(CSysMess.Dm.DevInfo.ProId,  pindex, (byte)CSysMess.Dm.DelayList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            // Every EqList key other than "In" must be "Out" followed by a number, since
            // byte.Parse reads the remainder as the channel; "In" is sent afterwards as channel 0
            // and must exist.
            foreach (string key in CSysMess.Dm.EqList.Keys)
            {
                if (key == "In")
                    continue;
                byte ch = byte.Parse(key.Replace("Out", "")) ;
                AmFunBuild.ChEqMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, ch, (byte)CSysMess.Dm.EqList[key].Count, false, ref frame);
                frames.Enqueue(frame);
            }
            AmFunBuild.InEqMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, 0, (byte)CSysMess.Dm.EqList["In"].Count, false, ref frame);
            frames.Enqueue(frame);



            AmFunBuild.ChGainMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.ChGainList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChHpMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.HpList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChLpMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.LpList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.MasterVolGet(CSysMess.Dm.DevInfo.ProId, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.MixMultiGet(CSysMess.Dm.DevInfo.ProId, (byte)CSysMess.Dm.MixList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.NoiseGateGet(CSysMess.Dm.DevInfo.ProId, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.MainSrcAttenGet(CSysMess.Dm.DevInfo.ProId, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.LimitMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.LimitList.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.InEqEffGet(CSysMess.Dm.DevInfo.ProId,pindex, false, ref frame);
            frames.Enqueue(frame);

            return frames;
        }


        /// <summary>
        /// 设置设备所有数据
        /// </summary>
        /// <param name="pindex">预置</param>
        /// <returns></returns>
        public static Queue<byte[]> SetDevAllData(byte pindex)
        {
            // Builds the write counterpart of GetDevAllData: device-wide settings first (Pw, input
            // source, attenuation, master volume, mixer, noise gate), then the per-preset groups
            // for pindex.
            Queue<byte[]> frames = new Queue<byte[]>();
            byte[] frame = null;
            // This PwSet overload takes DevPw; the later call takes pindex and that preset's
            // PstPws entry.
            AmFunBuild.PwSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.DevPw, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.InsrcSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.InSrc, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.MainSrcAttenSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.SrcAtten, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.MasterVolSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.MainGain, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.MixMultiSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.MixList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.NoiseGateSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.NoiseGate, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.OutModeMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.OutModeList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.RemDelaySet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.RemDelay, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChDelayMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.DelayList, false, ref frame);
            frames.Enqueue(frame);

            foreach (string key in CSysMess.Dm.EqList.Keys)
            {
                if (key == "In")
                    continue;
                byte ch = byte.Parse(key.Replace("Out", ""));
                AmFunBuild.ChEqMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, ch, CSysMess.Dm.EqList[key], false, ref frame);
                frames.Enqueue(frame);
            }
            AmFunBuild.InEqMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, 0, CSysMess.Dm.EqList["In"], false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChGainMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.ChGainList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChHpMultiSet(CSysMess.Dm.DevInfo.ProId, pindex,  CSysMess.Dm.HpList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChLpMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.LpList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.SrcVolSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.SrcVols, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.LimitMultiSet(CSysMess.Dm.DevInfo.ProId, pindex,  CSysMess.Dm.LimitList, false, ref frame);
            frames.Enqueue(frame);

            // pindex indexes PstPws directly, so it must be below the length set in InitiDevMess.
            AmFunBuild.PwSet(CSysMess.Dm.DevInfo.ProId,pindex, CSysMess.Dm.PstPws[pindex], false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.SubVolSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.SubVol, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.PhaseAngMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.PhaseAngList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.InEqEffSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.InEqEff, false, ref frame);
            frames.Enqueue(frame);

            return frames;
        }

        /// <summary>
        /// 设置预置的其他数据
        /// </summary>
        /// <param name="pindex"></param>
        /// <returns></returns>
        public static Queue<byte[]> SetDevPresetData(byte pindex)
        {
            // Writes only the per-preset groups for pindex and leaves out device-wide settings
            // such as the mixer, noise gate and master volume that SetDevAllData also sends.
            Queue<byte[]> frames = new Queue<byte[]>();
            byte[] frame = null;

            AmFunBuild.ChDelayMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.DelayList, false, ref frame);
            frames.Enqueue(frame);

            foreach (string key in CSysMess.Dm.EqList.Keys)
            {
                if (key == "In")
                    continue;
                byte ch = byte.Parse(key.Replace("Out", ""));
                AmFunBuild.ChEqMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, ch, CSysMess.Dm.EqList[key], false, ref frame);
                frames.Enqueue(frame);
            }
            AmFunBuild.InEqMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, 0, CSysMess.Dm.EqList["In"], false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChGainMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.ChGainList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChHpMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.HpList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChLpMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.LpList, false, ref frame);
            frames.Enqueue(frame);


            AmFunBuild.OutModeMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.OutModeList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.LimitMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.LimitList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.PwSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.PstPws[pindex], false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.SubVolSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.SubVol, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.PhaseAngMultiSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.PhaseAngList, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.InEqEffSet(CSysMess.Dm.DevInfo.ProId, pindex, CSysMess.Dm.InEqEff, false, ref frame);
            frames.Enqueue(frame);

            return frames;
        }

        /// <summary>
        /// 获取设备所有数据
        /// </summary>
        /// <param name="pindex">预置ID</param>
        /// <returns></returns>
        public static Queue<byte[]> GetDevPresetData(byte pindex)
        {
            // Reads back the same per-preset groups that SetDevPresetData writes, one frame per
            // group and one per output EQ channel, ending with the input EQ effect.
            Queue<byte[]> frames = new Queue<byte[]>();
            byte[] frame = null;

            AmFunBuild.ChDelayMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.DelayList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            foreach (string key in CSysMess.Dm.EqList.Keys)
            {
                if (key == "In")
                    continue;
                byte ch = byte.Parse(key.Replace("Out", ""));
                AmFunBuild.ChEqMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, ch, (byte)CSysMess.Dm.EqList[key].Count, false, ref frame);
                frames.Enqueue(frame);
            }
            AmFunBuild.InEqMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, 0, (byte)CSysMess.Dm.EqList["In"].Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChGainMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.ChGainList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChHpMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.HpList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.ChLpMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.LpList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.OutModeMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.OutModeList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.LimitMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.OutModeList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.PwGet(CSysMess.Dm.DevInfo.ProId, pindex,  false, ref frame); 
            frames.Enqueue(frame);

            AmFunBuild.SubVolGet(CSysMess.Dm.DevInfo.ProId,  pindex, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.PhaseAngMultiGet(CSysMess.Dm.DevInfo.ProId, pindex, (byte)CSysMess.Dm.PhaseAngList.Keys.Count, false, ref frame);
            frames.Enqueue(frame);

            AmFunBuild.InEqEffGet(CSysMess.Dm.DevInfo.ProId, pindex, false, ref frame);
            frames.Enqueue(frame);

            return frames;
        }

        /// <summary>
        /// Resets the mixer row of one output, such as "Out2", to defaults for its Site and Side,
        /// and returns a single MixSet frame, or null when the device has no DeviceDt row.
        /// </summary>
        public static byte[] SetMixDefault(string chn)
        {
            byte[] frame = null;
            byte outChn = byte.Parse(chn.Replace("Out", ""));
            Dictionary<string, byte> chlist = new Dictionary<string, byte>();
            DataRow[] rows = DeviceDt.Select($"proid='{CSysMess.Dm.DevInfo.ProId}'");
            if (rows.Length == 0)
                return frame;
            // inputs is a '|' list of "group:name,name,…"; for example
            // "0:In0,In1|1:In2,In3,In4,In5" maps group 0 to In0,In1 and group 1 to four names.
            string[] devCh = rows[0]["inputs"].ToString().Split('|');
            Dictionary<byte, string> inChDic = new Dictionary<byte, string>();
            foreach (string group in devCh)
            {
                string[] parts = group.Split(':');
                inChDic.Add(Convert.ToByte(parts[0]),parts[1]);
            }
            // From each group one or more input names are chosen with a gain of 100 or 50; a name
            // chosen twice makes Dictionary.Add throw, so names must not repeat across groups.
            if (CSysMess.Dm.OutModeList[chn].Site == 0)   //前置包络
            {
                if (CSysMess.Dm.OutModeList[chn].Side == 1)   //单声道-左
                {
                    foreach (byte key in inChDic.Keys)
                    {
                        string[] chs = inChDic[key].Split(',');
                        chlist.Add(chs[0],100);
                    }
                }
                else if(CSysMess.Dm.OutModeList[chn].Side == 2)   //单声道-右
                {
                    foreach (byte key in inChDic.Keys)
                    {
                        string[] chs = inChDic[key].Split(',');
                        chlist.Add(chs[1], 100);
                    }
                }
            }
            else if (CSysMess.Dm.OutModeList[chn].Site == 1)   //多声道环绕
            {
                if (CSysMess.Dm.OutModeList[chn].Side == 1)   //单声道-左
                {
                    foreach (byte key in inChDic.Keys)
                    {
                        string[] chs = inChDic[key].Split(',');
                        if (chs.Length >= 4)
                        {
                            chlist.Add(chs[2], 100);
                        }
                        else
                        {
                            chlist.Add(chs[0], 100);
                        }
                    }
                }
                else if (CSysMess.Dm.OutModeList[chn].Side == 2)   //单声道-右
                {
                    foreach (byte key in inChDic.Keys)
                    {
                        string[] chs = inChDic[key].Split(',');
                        if (chs.Length >= 4)
                        {
                            chlist.Add(chs[3], 100);
                        }
                        else
                        {
                            chlist.Add(chs[1], 100);
                        }
                    }
                }
            }
            else if (CSysMess.Dm.OutModeList[chn].Site == 2)   //多声道环绕
            {
                // Mixes the first two names of every group at 50 each, whatever the Side.
                foreach (byte key in inChDic.Keys)
                {
                    string[] chs = inChDic[key].Split(',');
                    chlist.Add(chs[0], 50);
                    chlist.Add(chs[1], 50);
                }
            }
            else if (CSysMess.Dm.OutModeList[chn].Site == 3)   //后置包络  双声道
            {
                if (CSysMess.Dm.OutModeList[chn].Side == 1)   //单声道-左
                {
                    foreach (byte key in inChDic.Keys)
                    {
                        string[] chs = inChDic[key].Split(',');
                        chlist.Add(chs[0], 100);
                    }
                }
                else if (CSysMess.Dm.OutModeList[chn].Side ==2)   //单声道-右
                {
                    foreach (byte key in inChDic.Keys)
                    {
                        string[] chs = inChDic[key].Split(',');
                        chlist.Add(chs[1], 100);
                    }
                }
                else if (CSysMess.Dm.OutModeList[chn].Side == 3)   //单声道-左右
                {
                    foreach (byte key in inChDic.Keys)
                    {
                        string[] chs = inChDic[key].Split(',');
                        chlist.Add(chs[0], 100);
                        chlist.Add(chs[1], 100);
                    }
                }
            }
            // Every cell in this output's row is zeroed first, so inputs not chosen above end at
            // 0, and a Site or Side with no case zeroes the whole row; only names equal to the
            // MixList keys (In0, In1, …) take effect.
            foreach (string key in CSysMess.Dm.MixList[chn].Keys)
            {
                CSysMess.Dm.MixList[chn][key].Gain = 0;
                if (chlist.ContainsKey(key))
                {
                    CSysMess.Dm.MixList[chn][key].Gain = chlist[key];
                }
            }
            AmFunBuild.MixSet(CSysMess.Dm.DevInfo.ProId, outChn, CSysMess.Dm.MixList[chn], false, ref frame);
            return frame;
        }

        /// <summary>
        /// 创建Mcu预置
        /// </summary>
        /// <returns></returns>
        public static McuPreset BuildMcuPreset()
        {
            // The current ProId must have a DeviceDt row, since rows[0] is read without a check.
            DataRow[] rows = DeviceDt.Select($"proid='{CSysMess.Dm.DevInfo.ProId}'");
            int inChnNum = int.Parse(rows[0]["innum"].ToString());
            McuPreset mc = new McuPreset();
            mc.InSrc = CSysMess.Dm.InSrc.Copy();
            mc.SrcAtten = CSysMess.Dm.SrcAtten.Copy();
            mc.MainGain = CSysMess.Dm.MainGain.Copy();
            mc.NoiseGate = CSysMess.Dm.NoiseGate.Copy();
            mc.RemDelay = CSysMess.Dm.RemDelay.Copy();
            mc.BoosterList = new M_Booster[ CSysMess.Dm.BoosterList.Keys.Count];
            mc.AsternVol = CSysMess.Dm.AsternVol.Copy();
            mc.SrcVols = CSysMess.Dm.SrcVols.Copy();
            mc.MixerList = new P_Mix[ CSysMess.Dm.MixList.Keys.Count][];
            // Boosters are stored at the array index equal to their byte key, so the keys must run
            // 0..count-1 or the assignment goes out of range.
            foreach (byte key in CSysMess.Dm.BoosterList.Keys)
            {
                mc.BoosterList[key] = CSysMess.Dm.BoosterList[key].Copy();
            }
            // MixerList[i][j] holds the Out{i}/In{j} cell, which TbCurrMcuPreset reads back by the
            // same indices.
            for (byte i = 0; i < CSysMess.Dm.MixList.Keys.Count; i++)
            {
                mc.MixerList[i] = new P_Mix[inChnNum];
                for (byte j = 0; j < inChnNum; j++)
                {
                    mc.MixerList[i][j] = CSysMess.Dm.MixList["Out" + i.ToString()]["In" + j.ToString()].Copy();
                }
            }

            return mc;
        }

        /// <summary>
        /// 创建预置数据类
        /// </summary>
        /// <returns></returns>
        public static DevPreset BuildPreset()
        {
            // Copies the per-preset parts of CSysMess.Dm into arrays by position, each item
            // through its own Copy().
            DevPreset dp = new DevPreset();
            dp.ChGainList = new P_Gain[CSysMess.Dm.ChGainList.Keys.Count];
            dp.DelayList = new P_Delay[CSysMess.Dm.DelayList.Keys.Count];
            dp.DevNmae = CSysMess.Dm.DevName;
            dp.HpList = new P_Hlp[CSysMess.Dm.HpList.Keys.Count];
            dp.LpList = new P_Hlp[CSysMess.Dm.LpList.Keys.Count];
            dp.EqList = new P_Eq[CSysMess.Dm.EqList.Keys.Count][];
            dp.Proid = CSysMess.Dm.DevInfo.ProId.ToString();

            dp.Unit = CSysMess.Dm.DevUnit;
            dp.SubVol = CSysMess.Dm.SubVol.Copy();
            dp.DelayMode = CSysMess.Dm.DelayMode.Copy();
            dp.OutModeList = new P_OutMode[CSysMess.Dm.OutModeList.Keys.Count];
            dp.PhaseAngList = new P_PhaseAng[CSysMess.Dm.PhaseAngList.Keys.Count];
            dp.LimitList = new P_Limit[CSysMess.Dm.LimitList.Count];
            dp.InEqEff = CSysMess.Dm.InEqEff.Copy();
            int index = 0;
            foreach (string key in CSysMess.Dm.ChGainList.Keys)
            {
                dp.ChGainList[index] = CSysMess.Dm.ChGainList[key].Copy();
                index++;
            }
            index = 0;
            foreach (string key in CSysMess.Dm.DelayList.Keys)
            {
                dp.DelayList[index] = CSysMess.Dm.DelayList[key].Copy();
                index++;
            }
            index = 0;
            foreach (string key in CSysMess.Dm.HpList.Keys)
            {
                dp.HpList[index] = CSysMess.Dm.HpList[key].Copy();
                index++;
            }
            index = 0;
            foreach (string key in CSysMess.Dm.LpList.Keys)
            {
                dp.LpList[index] = CSysMess.Dm.LpList[key].Copy();
                index++;
            }
            // EqList slot 0 holds the "In" bands and slot i+1 holds Out{i}, so EqList must contain
            // "In" plus Out0 to Out{n-2} for n keys.
            dp.EqList[0] = new P_Eq[CSysMess.Dm.EqList["In"].Keys.Count];
            for (int i = 0; i < CSysMess.Dm.EqList["In"].Keys.Count; i++)
            {
                dp.EqList[0][i] = CSysMess.Dm.EqList["In"][i].Copy();
            }
            for (int i = 0; i < CSysMess.Dm.EqList.Keys.Count - 1; i++)
            {
                dp.EqList[i + 1] = new P_Eq[CSysMess.Dm.EqList["Out" + i.ToString()].Keys.Count];
                for(int j=0;j< CSysMess.Dm.EqList["Out" + i.ToString()].Keys.Count;j++)
                {
                    dp.EqList[i + 1][j] = CSysMess.Dm.EqList["Out" + i.ToString()][j].Copy();
                }
            }
            index = 0;
            foreach (string key in CSysMess.Dm.OutModeList.Keys)
            {
                dp.OutModeList[index] = CSysMess.Dm.OutModeList[key].Copy();
                index++;
            }
            index = 0;
            foreach (string key in CSysMess.Dm.PhaseAngList.Keys)
            {
                dp.PhaseAngList[index] = CSysMess.Dm.PhaseAngList[key].Copy();
                index++;
            }
            index = 0;
            foreach (string key in CSysMess.Dm.LimitList.Keys)
            {
                dp.LimitList[index] = CSysMess.Dm.LimitList[key].Copy();
                index++;
            }
            return dp;
        }


        /// <summary>
        /// 设置当前预置
        /// </summary>
        /// <param name="arc"></param>
        public static void TbCurrPreset(DevPreset arc)
        {
            // Writes a DevPreset back into CSysMess.Dm by position; array index k goes to the k-th
            // key of ChGainList.
            int index = 0;
            // One key list, taken from ChGainList, drives the delay, filter, phase, limit and
            // output EQ lists, so they must use the same keys, and arc's arrays must be at least
            // as long.
            string[] chnList = CSysMess.Dm.ChGainList.Keys.ToArray();
            foreach (string key in chnList)
            {
                CSysMess.Dm.ChGainList[key] = arc.ChGainList[index].Copy();
                index++;
            }
            index = 0;
            foreach (string key in chnList)
            {
                CSysMess.Dm.DelayList[key] = arc.DelayList[index].Copy();
                index++;
            }
            index = 0;
            foreach (string key in chnList)
            {
                CSysMess.Dm.HpList[key] = arc.HpList[index].Copy();
                index++;
            }
            index = 0;
            foreach (string key in chnList)
            {
                CSysMess.Dm.LpList[key] = arc.LpList[index].Copy();
                index++;
            }
            index = 0;
            foreach (string key in chnList)
            {
                CSysMess.Dm.PhaseAngList[key] = arc.PhaseAngList[index].Copy();
                index++;
            }
            index = 0;
            foreach (string key in chnList)
            {
                CSysMess.Dm.LimitList[key] = arc.LimitList[index].Copy();
                index++;
            }
            CSysMess.Dm.DelayMode = arc.DelayMode.Copy();
            // Slot 0 of arc.EqList fills the "In" bands and slot index+1 fills each output,
            // matching the layout BuildPreset uses.
            for (int j = 0; j < CSysMess.Dm.EqList["In"].Count; j++)
            {
                CSysMess.Dm.EqList["In"][j] = arc.EqList[0][j].Copy();
            }
            index = 0;
            foreach (string key1 in chnList)
            {
                for (int j = 0; j < CSysMess.Dm.EqList[key1].Keys.Count; j++)
                {
                    CSysMess.Dm.EqList[key1][j] = arc.EqList[index+1][j].Copy();
                }
                index++;
            }
            index = 0;
            // OutModeList uses its own key order, read into an array before its entries are
            // replaced.
            string[] oChnList = CSysMess.Dm.OutModeList.Keys.ToArray();
            foreach (string key in oChnList)
            {
                CSysMess.Dm.OutModeList[key] = arc.OutModeList[index].Copy();
                index++;
            }
            CSysMess.Dm.SubVol = arc.SubVol.Copy();
            CSysMess.Dm.InEqEff = arc.InEqEff.Copy();
        }
        /// <summary>
        /// 设置当前预置
        /// </summary>
        /// <param name="arc"></param>
        public static void TbCurrMcuPreset(McuPreset arc)
        {
            // Restores the device-wide values of an McuPreset; boosters are matched by position in
            // key order, while the mixer is filled for the outnum × innum size read from DeviceDt.
            CSysMess.Dm.InSrc = arc.InSrc.Copy();
            CSysMess.Dm.SrcAtten = arc.SrcAtten.Copy();
            CSysMess.Dm.MainGain = arc.MainGain.Copy();
            CSysMess.Dm.NoiseGate = arc.NoiseGate.Copy();
            CSysMess.Dm.RemDelay = arc.RemDelay.Copy();
            CSysMess.Dm.AsternVol = arc.AsternVol.Copy();
            CSysMess.Dm.SrcVols = arc.SrcVols.Copy();
            int index = 0;
            foreach (byte key in CSysMess.Dm.BoosterList.Keys.ToArray())
            {
                CSysMess.Dm.BoosterList[key] = arc.BoosterList[index].Copy();
                index++;
            }
            DataRow[] rows = DeviceDt.Select($"proid='{CSysMess.Dm.DevInfo.ProId}'");
            int inChnNum = int.Parse(rows[0]["innum"].ToString());
            int outChnNum= int.Parse(rows[0]["outnum"].ToString());
            for (byte i = 0; i < outChnNum; i++)
            {
                for (byte j = 0; j < inChnNum; j++)
                {
                    CSysMess.Dm.MixList["Out" + i.ToString()]["In" + j.ToString()] = arc.MixerList[i][j].Copy();
                }
            }
        }

        /// <summary>
        /// 寻找左右声道联动其他
        /// </summary>
        /// <param name="schn">左或右声道</param>
        /// <returns></returns>
        public static string FindOtherChannel(string schn)
        {
            // Returns the partner output for left/right linking, or "" when linking is off, the
            // channel has no row, its spk is 255 or its side is 3.
            string ach = "";
            if (!LrLink)
                return ach;
            DataRow[] rows = OutSetDt.Select($"chn='{schn}'");
            if (rows.Length == 0)
                return ach;
            byte site= Convert.ToByte(rows[0]["Site"]);
            byte side= Convert.ToByte(rows[0]["Side"]);
            byte spk= Convert.ToByte(rows[0]["spk"]);
            if (spk == 255)
                return ach;
            // Side 1 looks for side 2, and any other side looks for side 1; for example a site 0,
            // side 2, spk 4 channel looks for a site 0, side 1, spk 4 row.
            byte aSide = 1;
            if (side == 3)
                return ach;
            if (side == 1)
                aSide = 2;
            DataRow[] partnerRows = OutSetDt.Select($"site='{site}' and side='{aSide}' and spk='{spk}'");
            if (partnerRows.Length == 0)
                return ach;
            ach=partnerRows[0]["chn"].ToString();
            return ach;
        }

        /// <summary>
        /// 刷新设备输出配置
        /// </summary>
        public static void RefreshOutMode()
        {
            // Copies each output's Site, Side and Spk into OutSetDt and sets its text to the user
            // name when one is set, otherwise to the name SetOutName builds.
            if (OutSetDt == null)
                return;
            foreach (string key in CSysMess.Dm.OutModeList.Keys)
            {
                if (key.Contains("Out"))
                {
                    // Each "Out" key must have a row in OutSetDt, since rows[0] is read without a
                    // check.
                    DataRow[] rows = OutSetDt.Select($"chn='{key}'");
                    rows[0]["Site"] = CSysMess.Dm.OutModeList[key].Site;
                    rows[0]["Side"] = CSysMess.Dm.OutModeList[key].Side;
                    rows[0]["Spk"] = CSysMess.Dm.OutModeList[key].Spk;
                    if(!string.IsNullOrEmpty(CSysMess.Dm.OutModeList[key].UsrName))
                    {
                        rows[0]["text"] = CSysMess.Dm.OutModeList[key].UsrName;
                    }
                    else
                    {
                        rows[0]["text"] = SetOutName(CSysMess.Dm.OutModeList[key].Site, CSysMess.Dm.OutModeList[key].Side, CSysMess.Dm.OutModeList[key].Spk);
                    }
                    
                }
            }
        }

        #region 界面编辑刷新相关

        /// <summary>
        /// 初始化设备中左上角配置台的运行参数
        /// </summary>
        public static void InitiSystemSet()
        {
            // Loads the run settings from Config.ini in the app data folder as JSON; on success it
            // copies Port, BaudRate and SysLang into CSysMess and returns before the defaults.
            try
            {
                string fileName = System.IO.Path.Combine(FileSystem.AppDataDirectory, "Config.ini");
                if (System.IO.File.Exists(fileName))
                {
                    try
                    {
                        using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                            byte[] byData = new byte[fs.Length];
                            fs.Read(byData, 0, (int)fs.Length);
                            fs.Close();
                            // A file holding JSON null gives a null SystemSet, so reading Port
                            // throws and the inner catch falls through to the defaults.
                            CSysMess.SystemSet = JsonSerializer.Deserialize(byData, typeof(SystemSet)) as SystemSet;
                            CSysMess.Port = CSysMess.SystemSet.Port;
                            CSysMess.BaudRate = CSysMess.SystemSet.BaudRate;
                            CSysMess.SysLang = CSysMess.SystemSet.SysLang;
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        // A Config.ini that cannot be read (empty, not JSON) is replaced by the defaults below.
                    }
                }
                // Reached when the file is missing or could not be read; the defaults are handed
                // to CCommon.SaveSystemSet, and the outer catch drops any error from that path.
                CSysMess.SystemSet = new SystemSet();
                CSysMess.SystemSet.AutoScanDevice = true;
                CSysMess.SystemSet.AutoSave = false;
                CSysMess.SystemSet.OpenLastFile = false;
                CSysMess.SystemSet.BaudRate = 115200;
                CSysMess.SystemSet.Port = "";
                CSysMess.SystemSet.AppLanguage = 0;
                CSysMess.SystemSet.PersonalColor = 12;
                CSysMess.SystemSet.NetWorkColor = 0;
                CSysMess.SystemSet.SysLang = "L001";  //默认为中文简体
                CSysMess.SysLang = CSysMess.SystemSet.SysLang;
                CSysMess.SystemSet.SendIp = "192.168.10.1";
                CSysMess.SystemSet.SendPort = 1030;
                CSysMess.SystemSet.RecPort = 1020;
                CCommon.SaveSystemSet();
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 获取文本
        /// </summary>
        /// <param name="textIndex"></param>
        /// <returns></returns>
        public static string GetText(string textIndex)
        {
            // Looks up a Control text of type 2 for the current language; returns "" when the text
            // table is not loaded or has no match.
            string str = "";
            if (CSysMess.TextDt == null)
                return str;
            DataRow[] rows = CSysMess.TextDt.Select($"frm='Control' and langid='{CSysMess.SysLang}' and cname='{textIndex}' and texttype=2");
            if (rows.Length == 0)
                return str;
            str = rows[0]["ctext"].ToString();
            return str;
        }
        /// <summary>
        /// 获取文本
        /// </summary>
        /// <param name="frm"></param>
        /// <param name="textIndex"></param>
        /// <returns></returns>
        public static string GetText(string frm,string textIndex)
        {
            // Same lookup under any frm value without the texttype filter; when several rows
            // match, the first is used.
            string str = "";
            if (CSysMess.TextDt == null)
                return str;
            DataRow[] rows = CSysMess.TextDt.Select($"frm='{frm}' and langid='{CSysMess.SysLang}' and cname='{textIndex}'");
            if (rows.Length == 0)
                return str;
            str = rows[0]["ctext"].ToString();
            return str;
        }

        /// <summary>
        /// 设置名字
        /// </summary>
        /// <param name="site"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        private static string SetName(byte site, byte side, byte spk)
        {
            // For spk 8 or 9 the side text comes first, then a space, then the speaker text; for
            // example spk 8, side 1 gives the C0044 text, a space and the C0063 text, while other
            // spk values give only the speaker text or "".
            string lrStr = "";
            if (spk==8|| spk == 9)
            {
                switch (side)
                {
                    case 1:
                        lrStr += GetText("C0044");
                        break;
                    case 2:
                        lrStr += GetText("C0045");
                        break;
                }
            }
            if (lrStr != "")
                lrStr += " ";
            switch (spk)
            {
                case 1:
                    lrStr += GetText("C0048");
                    break;
                case 2:
                    lrStr += GetText("C0047");
                    break;
                case 3:
                    lrStr+= GetText("C0050");
                    break;
                case 4:
                    lrStr += GetText("C0046");
                    break;
                case 6:
                    lrStr += GetText("C0049");
                    break;
                case 7:
                    lrStr += GetText("C0051");
                    break;
                case 8:
                    lrStr += GetText("C0063");
                    break;
                case 9:
                    lrStr +=  GetText("C0131");
                    break;
            }
            return lrStr;
        }

        /// <summary>
        /// 获得输出名字
        /// </summary>
        /// <param name="site"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        public static string SetOutName(byte site, byte side, byte spk)
        {
            // Builds an output label from site, side and spk text; spk 255 returns the C0093 text
            // alone, and a site with no branch below returns "".
            string siteStr = "";
            if (spk==255)
            {
                siteStr = GetText("C0093");
                return siteStr;
            }
            // Site text, "/", side text, "-", speaker text; for example site 1, side 2, spk 4
            // gives C0042/C0045-C0046, and spk 0 replaces the whole label with the C0053 text.
            if (site == 0 || site == 1)
            {
                switch (site)
                {
                    case 0:
                        siteStr += GetText("C0041");
                        break;
                    case 2:
                        siteStr += GetText("C0043");
                        break;
                    case 1:
                        siteStr += GetText("C0042");
                        break;
                }
                // The separators are added only when something precedes them, so a missing text
                // does not leave a leading "/" or "-".
                if (siteStr != "")
                    siteStr += "/";
                switch (side)
                {
                    case 1:
                        siteStr += GetText("C0044");
                        break;
                    case 2:
                        siteStr += GetText("C0045");
                        break;
                }
                if(siteStr != "")
                    siteStr += "-";
                switch (spk)
                {
                    case 0:
                        siteStr = GetText("C0053");
                        break;
                    case 1:
                        siteStr += GetText("C0048");
                        break;
                    case 2:
                        siteStr += GetText("C0047");
                        break;
                    case 3:
                        siteStr += GetText("C0050");
                        break;
                    case 4:
                        siteStr += GetText("C0046");
                        break;
                    case 5:
                        siteStr += GetText("C0148");
                        break;
                    case 6:
                        siteStr += GetText("C0049");
                        break;
                    case 7:
                        siteStr += GetText("C0051");
                        break;
                    case 8:
                        siteStr += GetText("C0052");
                        break;
                    case 9:
                        siteStr += GetText("C0131");
                        break;
                }
            }
            else if (site == 2)
            {
                // Here side picks the first text, followed by "/", the C0043 text and "-", and
                // only spk 2 or 4 add a speaker text.
                switch (side)
                {
                    case 0:
                        siteStr += GetText("C0041");
                        break;
                    case 1:
                        siteStr += GetText("C0042");
                        break;
                }
                siteStr += "/" + GetText("C0043") + "-";
                switch (spk)
                {
                    case 2:
                        siteStr += GetText("C0047");
                        break;
                    case 4:
                        siteStr += GetText("C0046");
                        break;
                }
            }
            else if (site == 3 || site == 4)
            {
                // Side text, "-", then speaker text for spk 8 or 9; other spk values leave the
                // label ending in "-".
                switch (side)
                {
                    case 1:
                        siteStr += GetText("C0044");
                        break;
                    case 2:
                        siteStr += GetText("C0045");
                        break;
                    case 3:
                        siteStr += GetText("C0043");
                        break;
                }
                siteStr += "-";
                switch (spk)
                {
                    case 8:
                        siteStr += GetText("C0052");
                        break;
                    case 9:
                        siteStr += GetText("C0131");
                        break;
                }
            }
            else if (site == 6)
            {
                switch (side)
                {
                    case 1:
                        siteStr += GetText("C0150");
                        break;
                    case 2:
                        siteStr += GetText("C0151");
                        break;
                }
            }
            return siteStr;
        }

        /// <summary>
        /// 毫秒转其他单位
        /// </summary>
        /// <param name="currentV">当前数值</param>
        /// <param name="unit">单位</param>
        /// <returns></returns>
        public static float MsToOther(float currentV, string unit)
        {
            // Converts a delay in milliseconds to the given unit, rounded to 2 decimals; unknown
            // units return the value unchanged.
            float devisor = 1;
            float dValue = currentV;
            float mmPerFt = 304.8f;
            switch (unit)
            {
                case "ms":
                    devisor = 1;
                    break;
                case "cm":
                    // 1 ms gives 1 / 1000 × 340 × 100 = 34 cm; inches scale that by 0.3937008 to
                    // 13.39, and feet divide 1 ms by 304.8 / 340 to get about 1.12.
                    dValue = currentV / 1000F * 340 * 100;
                    break;
                case "ft":
                    devisor = mmPerFt / 340;
                    dValue = currentV / devisor;
                    break;
                case "in":
                    dValue = currentV / 1000F * 340 * 100 * 0.3937008f;
                    break;
            }
            return (float)Math.Round(dValue, 2);
        }

        /// <summary>
        /// 其他单位转换为毫秒
        /// </summary>
        /// <param name="currentV"></param>
        /// <param name="unit">当前单位</param>
        /// <returns></returns>
        public static float OtherToMs(float currentV, string unit)
        {

            // The inverse of MsToOther for the same units, also rounded to 2 decimals.
            float devisor = 1;
            float dValue = currentV;
            float mmPerFt = 304.8f;
            switch (unit)
            {
                case "ms":
                    devisor = 1;
                    break;
                case "cm":
                    devisor = 1 / 340F;
                    // 34 cm × 10 / 340 = 1 ms; 1.12 ft × 304.8 / 340 is about 1.00 ms.
                    dValue = currentV * 10 * devisor;
                    break;
                case "ft":
                    devisor = mmPerFt / 340;
                    dValue = currentV * devisor;
                    break;
                case "in":
                    dValue = currentV / 0.3937008f / 100 / 340 * 1000; 
                    break;
            }
            return (float)Math.Round(dValue, 2);
        }

        /// <summary>
        /// 界面mm转毫秒
        /// </summary>
        /// <param name="mmdelay"></param>
        /// <returns></returns>
        public static float MmtoMs(float mmdelay)
        {
            // Millimetres are turned into centimetres and converted through OtherToMs, so 340 mm →
            // 34 cm → 1 ms.
            return OtherToMs(mmdelay / 10, "cm");
        }

        /// <summary>
        /// 毫秒转成界面mm
        /// </summary>
        /// <param name="msdelay"></param>
        /// <returns></returns>
        public static float MsToMm(float msdelay)
        {
            // 1 ms → 34 cm → 340 mm; the centimetre value is already rounded to 2 decimals before
            // the final rounding to 1.
            return (float)Math.Round(MsToOther(msdelay, "cm") * 10, 1);
        }
        /// <summary>
        /// 2字节byte数据16为数据转为16字节数据
        /// </summary>
        /// <param name="ui"></param>
        /// <returns></returns>
        public static byte[] UInt16ToByteArr(UInt16 ui)
        {
            // Writes the binary digits of ui right-aligned into 16 slots, most significant first;
            // for example 5 gives "101" in slots 13 to 15 and zeros in slots 0 to 12.
            byte[] bArr = new byte[16];
            string str = Convert.ToString(ui, 2);
            for (int j = 0; j < str.Length; j++)
            {
                bArr[j + 16 - str.Length] = Convert.ToByte(str[j].ToString());
            }
            return bArr;
        }

        /// <summary>
        /// 16个byte数据转为2字节16位数据
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static UInt16 ByteArrToUInt16(byte[] arr)
        {
            // Concatenates each element's decimal text and parses it as base 2, so elements must
            // be 0 or 1 and the first element is the highest bit; [0,…,0,1,0,1] gives 5.
            StringBuilder str = new StringBuilder();
            foreach (byte b in arr)
            {
                str.Append(b);
            }
            return Convert.ToUInt16(str.ToString(), 2);
        }

        /// <summary>
        /// 寻找对应的Page
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Page FindParentPage(this Element element)
        {
            // Extension method: returns the element itself when it is a Page, otherwise the
            // nearest Page up the Parent chain, or null when none is found.
            if (element is Page page)
                return page;
            var parent = element.Parent;
            while (parent != null)
            {
                if (parent is Page parentPage)
                    return parentPage;

                parent = parent.Parent;
            }

            return null;
        }

        /// <summary>
        /// 扫描Ble设备
        /// </summary>
        public static async void ScandBle()
        {
            // async void, so the caller cannot await it; a connected device is disconnected and
            // marked offline before navigating to the PgBle route.
            if (Ble.IsConnected)
            {
                await Ble.DisconnectDeviceAsync();
                CSysMess.Dm.Online = false;
            }
            await Microsoft.Maui.Controls.Shell.Current.GoToAsync("PgBle");
        }
        #endregion
    }
}
