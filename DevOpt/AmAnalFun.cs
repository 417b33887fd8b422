/*
 * Decodes the payloads of received byte frames into the shared state held under Dm, with one
 * static method per message kind. Every method starts reading at offset 8, so bytes 0 to 7 belong
 * to a header that is not parsed here. Multi-byte fields are read with BitConverter, which follows
 * the host's byte order (little-endian on common platforms). Channel entries are addressed by keys
 * built as "Out" or "In" plus a number. Each method writes its fields straight into Dm, and a
 * frame too short for its layout makes the read throw partway through, after earlier fields have
 * already been written.
 */
using static DevOpt.CSysMess;

namespace DevOpt
{
	internal class AmAnalFun
	{
		
		/// <summary>
		/// 设备信息
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalInfo(byte[] rdata)
		{
			// Each `b += n` inside an index yields the updated offset, so the fields land at bytes
			// 10 to 16 after the two-byte ProId at 8 and 9.
			int b = 8;
			Dm.DevInfo.ProId = BitConverter.ToUInt16(rdata, 8);
			Dm.DevInfo.Addr = rdata[b += 2];
			Dm.DevInfo.Ver1 = rdata[b += 1];
			Dm.DevInfo.Ver2 = rdata[b += 1];
			Dm.DevInfo.Ver3 = rdata[b += 1];
			Dm.DevInfo.Year = rdata[b += 1];
			Dm.DevInfo.Month = rdata[b += 1];
			Dm.DevInfo.Date = rdata[b += 1];
		}

		/// <summary>
		/// 设备显示密码
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalPw(byte[] rdata)
		{
			int b = 8;
			// Copies exactly as many bytes as PwChars holds; GetPw runs only after the copy so it
			// sees the new characters.
			Array.Copy(rdata, b, Dm.DevPw.PwChars, 0, Dm.DevPw.PwChars.Length);
			Dm.DevPw.GetPw();
		}

		/// <summary>
		/// 预设信息
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalPstInfo(byte[] rdata)
		{
			int b = 8;
			Dm.PstInfo.StartUp = rdata[b];
			Dm.PstInfo.Current = rdata[b += 1];
			// StartUp is at byte 8, Current at byte 9, and Valid is a 16-bit value at bytes 10 and
			// 11.
			Dm.PstInfo.Valid = BitConverter.ToUInt16(rdata, b += 1);
		}
		/// <summary>
		/// 预设名称
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalPstName(byte[] rdata)
		{
			int b = 8;

			// The slot index at byte 8 selects the PstNames entry, and the 20-byte UTF-8 name
			// follows at bytes 9 to 28, with trailing NULs trimmed.
			byte index = rdata[b];
			byte[] name = new byte[20];
			Array.Copy(rdata, b += 1, name, 0, name.Length);
			Dm.PstNames[index] = System.Text.Encoding.UTF8.GetString(name).Trim('\0');
		}

		/// <summary>
		/// Reads a count at byte 8 and then that many 21-byte records of index plus name; with a
		/// count of 2, the first index is at 9 with its name at 10 to 29, and the second index is
		/// at 30. Unlike AnalPstName, this also trims whitespace.
		/// </summary>
		public static void AnalPstNames(byte[] rdata)
		{
			int b = 8;
			byte count = rdata[b];
			b += 1;
			for (byte i = 0; i < count; i++)
			{
				byte index = rdata[b];
				byte[] name = new byte[20];
				Array.Copy(rdata, b += 1, name, 0, name.Length);
				Dm.PstNames[index] = System.Text.Encoding.UTF8.GetString(name).Trim('\0').Trim();
				b += name.Length;
			}
		}
		/// <summary>
		/// 预设密码
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalPstPw(byte[] rdata)
		{
			int b = 8;
			byte index = rdata[b];
			// An 8-byte UTF-8 password follows the slot index and is stored with trailing NULs
			// removed.
			byte[] pw = new byte[8];
			Array.Copy(rdata, b += 1, pw, 0, pw.Length);
			Dm.PstPws[index] = System.Text.Encoding.UTF8.GetString(pw).Trim('\0');
		}
		/// <summary>
		/// 通道增益
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalChGain(byte[] rdata)
		{
			int b = 8;
			// Byte 8 is skipped, and the channel number at byte 9 forms the key, so channel 2
			// gives "Out2".
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			// Gain is signed and takes bytes 10 and 11, Mute is at 12 and Phase at 13.
			Dm.ChGainList[chId].Gain = BitConverter.ToInt16(rdata, b += 1);
			Dm.ChGainList[chId].Mute = rdata[b += 2];
			Dm.ChGainList[chId].Phase = rdata[b += 1];
		}

		/// <summary>
		/// The count is at byte 9 and 4-byte records start at 10; keys come from the record
		/// position, not from the frame, so with a count of 3 Out0 uses bytes 10 to 13 and Out2
		/// uses 18 to 21.
		/// </summary>
		public static void AnalChGains(byte[] rdata)
		{
			int b = 8;
			b++;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string chId = $"Out{i}";
				Dm.ChGainList[chId].Gain = BitConverter.ToInt16(rdata, b);
				Dm.ChGainList[chId].Mute = rdata[b += 2];
				Dm.ChGainList[chId].Phase = rdata[b += 1];
				b++;
			}
		}

		/// <summary>
		/// 通道相位角度
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalPhaseAng(byte[] rdata)
		{
			int b = 8;
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			// The angle is unsigned, at bytes 10 and 11.
			Dm.PhaseAngList[chId].Ang = BitConverter.ToUInt16(rdata, b += 1);
		}

		/// <summary>
		/// 通道批量相位角度
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalPhaseAngs(byte[] rdata)
		{
			int b = 8;
			b++;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string chId = $"Out{i}";
				// Each channel takes two bytes starting at offset 10, in Out0, Out1 order.
				Dm.PhaseAngList[chId].Ang = BitConverter.ToUInt16(rdata, b);
				b += 2;
			}
		}

		/// <summary>
		/// 通道延迟
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalChDelay(byte[] rdata)
		{
			int b = 8;
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			Dm.DelayList[chId].Time = BitConverter.ToUInt16(rdata, b += 1);
			// Time is at bytes 10 and 11 and the bypass flag at byte 12; the batch form below uses
			// 3-byte records from offset 10.
			Dm.DelayList[chId].Bypass = rdata[b += 2];
		}

		/// <summary>
		/// 通道批量延迟
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalChDelays(byte[] rdata)
		{
			int b = 8;
			b++;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string chId = $"Out{i}";
				Dm.DelayList[chId].Time = BitConverter.ToUInt16(rdata, b);
				Dm.DelayList[chId].Bypass = rdata[b += 2];
				b++;
			}
		}

		public static void AnalChDelayMode(byte[] rdata)
		{
			int b = 8;

			// Bytes 8 and 9 are skipped, X and Y are signed at bytes 10 to 13, and Mode is at byte
			// 14.
			b += 2;
			Dm.DelayMode.X = BitConverter.ToInt16(rdata, b);
			Dm.DelayMode.Y = BitConverter.ToInt16(rdata, b += 2);
			Dm.DelayMode.Mode = rdata[b += 2];
		}

		/// <summary>
		/// Eq
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalEq(byte[] rdata)
		{
			int b = 8;
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			// The segment number at byte 10 picks the band; `b += 2` then skips byte 11, so Fc is
			// at 12 and 13, Gain at 14 and 15, Q at 16 and 17, Type at 18 and Bypass at 19.
			byte segment = rdata[b += 1];
			Dm.EqList[chId][segment].Fc = BitConverter.ToUInt16(rdata, b += 2);
			Dm.EqList[chId][segment].Gain = BitConverter.ToInt16(rdata, b += 2);
			Dm.EqList[chId][segment].Q = BitConverter.ToInt16(rdata, b += 2);
			Dm.EqList[chId][segment].Type = rdata[b += 2];
			Dm.EqList[chId][segment].Bypass = rdata[b += 1];
		}

		/// <summary>
		/// The channel is at byte 9 and the band count at 10; byte 11 is skipped and 8-byte band
		/// records start at 12, with band i taken from its position.
		/// </summary>
		public static void AnalEqs(byte[] rdata)
		{
			int b = 8;
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			byte count = rdata[b += 1];
			b += 2;
			for (int i = 0; i < count; i++)
			{
				Dm.EqList[chId][i].Fc = 
					BitConverter.ToUInt16(rdata, b);
				Dm.EqList[chId][i].Gain = 
					BitConverter.ToInt16(rdata, b += 2);
				Dm.EqList[chId][i].Q = 
					BitConverter.ToInt16(rdata, b += 2);
				Dm.EqList[chId][i].Type = rdata[b += 2];
				Dm.EqList[chId][i].Bypass = rdata[b += 1];
				// This moves past the Bypass byte so the next band starts 8 bytes after the
				// previous one, for example at 20 after 12.
				b ++;
			}
		}

		/// <summary>
		/// 通道High Pass
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalChHp(byte[] rdata)
		{
			int b = 8;
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			// Fc is unsigned at bytes 10 and 11, Type at 12 and Bypass at 13; the batch form uses
			// 4-byte records from offset 10, keyed by position.
			Dm.HpList[chId].Fc = 
				BitConverter.ToUInt16(rdata, b += 1);
			Dm.HpList[chId].Type = rdata[b += 2];
			Dm.HpList[chId].Bypass = rdata[b += 1];
		}

		public static void AnalChHps(byte[] rdata)
		{
			int b = 8;
			b++;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string chId = $"Out{i}";
				Dm.HpList[chId].Fc = 
					BitConverter.ToUInt16(rdata, b);
				Dm.HpList[chId].Type = rdata[b += 2];
				Dm.HpList[chId].Bypass = rdata[b += 1];
				b++;
			}
		}
		/// <summary>
		/// 通道Low Pass
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalChLp(byte[] rdata)
		{
			int b = 8;
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			// Same layout as the high-pass decoder, written into LpList instead.
			Dm.LpList[chId].Fc =
				BitConverter.ToUInt16(rdata, b += 1);
			Dm.LpList[chId].Type = rdata[b += 2];
			Dm.LpList[chId].Bypass = rdata[b += 1];
		}

		public static void AnalChLps(byte[] rdata)
		{
			int b = 8;
			b++;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string chId = $"Out{i}";
				Dm.LpList[chId].Fc =
					BitConverter.ToUInt16(rdata, b);
				Dm.LpList[chId].Type = rdata[b += 2];
				Dm.LpList[chId].Bypass = rdata[b += 1];
				b++;
			}
		}

		/// <summary>
		/// 输出端口模式
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalOutMode(byte[] rdata)
		{
			int b = 8;
			b++;
			byte channel = rdata[b];
			string chId = $"Out{channel}";
			// Site, Side and Spk are at bytes 10, 11 and 12, followed by a 16-byte name at 13 to
			// 28.
			Dm.OutModeList[chId].Site = rdata[b += 1];
			Dm.OutModeList[chId].Side = rdata[b += 1];
			Dm.OutModeList[chId].Spk = rdata[b += 1];

			byte[] name = new byte[16];
			Array.Copy(rdata, b += 1, name, 0, name.Length);
			// The name is decoded as GB2312, not UTF-8; on .NET Core and later, this encoding name
			// resolves only after the code-pages provider is registered.
			Dm.OutModeList[chId].UsrName = System.Text.Encoding.GetEncoding("GB2312").GetString(name).Trim('\0').Trim();
		}

		/// <summary>
		/// Records are 19 bytes from offset 10, so Out0 spans 10 to 28 and Out1 starts at 29.
		/// </summary>
		public static void AnalOutModes(byte[] rdata)
		{
			int b = 8;
			b++;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string chId = $"Out{i}";
				Dm.OutModeList[chId].Site = rdata[b];
				Dm.OutModeList[chId].Side = rdata[b += 1];
				Dm.OutModeList[chId].Spk = rdata[b += 1];

				byte[] name = new byte[16];
				Array.Copy(rdata, b += 1, name, 0, name.Length);
				Dm.OutModeList[chId].UsrName = System.Text.Encoding.GetEncoding("GB2312").GetString(name).Trim('\0').Trim();
				b += 16;
			}
		}

		public static void AnalBooster(byte[] rdata)
		{
			int b = 8;
			// The device byte is both the list index and the stored Index, and the signed value
			// follows at bytes 9 and 10.
			byte dev = rdata[b];
			Dm.BoosterList[dev].Index = dev;
			Dm.BoosterList[dev].Value = BitConverter.ToInt16(rdata, b += 1);
		}

		public static void AnalBoosters(byte[] rdata)
		{
			int b = 8;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				// In the batch form, the count is at byte 8 and the values are 2 bytes each from
				// 9, with Index set to the loop position.
				Dm.BoosterList[i].Index = i;
				Dm.BoosterList[i].Value = BitConverter.ToInt16(rdata, b);
				b += 2;
			}
		}

		public static void AnalMainGain(byte[] rdata)
		{
			int b = 8;
			// Gain is signed at bytes 8 and 9, then Mute at 10 and Phase at 11.
			Dm.MainGain.Gain = BitConverter.ToInt16(rdata, b);
			Dm.MainGain.Mute = rdata[b += 2];
			Dm.MainGain.Phase = rdata[b += 1];
		}

		/// <summary>
		/// 遥开遥关延时
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalRemDelay(byte[] rdata)
		{
			int b = 8;
			// Both delays are signed 16-bit values, on at bytes 8 and 9 and off at 10 and 11.
			Dm.RemDelay.TimeOn = BitConverter.ToInt16(rdata, b);
			Dm.RemDelay.TimeOff = BitConverter.ToInt16(rdata, b += 2);
		}

		public static void AnalNoiseGate(byte[] rdata)
		{
			int b = 8;
			Dm.NoiseGate.Thd = BitConverter.ToInt16(rdata, b);
			Dm.NoiseGate.Bypass = rdata[b += 2];
		}

		public static void AnalInSrc(byte[] rdata)
		{
			int b = 8;
			Dm.InSrc.InSrc1 = rdata[b];
			Dm.InSrc.InSrc2 = rdata[b += 1];
		}


		public static void AnalSrcVol(byte[] rdata)
		{
			int b = 8;
			// The number of volumes comes from the length of Vols, not from the frame; a length of
			// 4 reads bytes 8 to 15.
			for (int i = 0; i < Dm.SrcVols.Vols.Length; i++)
			{
				Dm.SrcVols.Vols[i] =BitConverter.ToInt16(rdata, b);
				b += 2;
			}
		}

		/// <summary>
		/// Mix
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalMix(byte[] rdata)
		{
			int b = 8;
			// The output channel is at byte 8 and the input count at 9, followed by one gain byte
			// per input, so with 3 inputs In0 to In2 come from bytes 10 to 12.
			byte outChId = rdata[b];
			string outId = $"Out{outChId}";
			byte numChs = rdata[b += 1];
			b += 1;
			for (int i = 0; i < numChs; i++)
			{
				string inId = $"In{i}";
				Dm.MixList[outId][inId].Gain = rdata[b];
				b += 1;
			}
		}

		/// <summary>
		/// Records vary in length, each an input count followed by that many gain bytes, so b must
		/// run through them in order; with a count of 2 and 3 inputs first, the second record's
		/// count sits at byte 13.
		/// </summary>
		public static void AnalMixs(byte[] rdata)
		{
			int b = 8;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string outId = $"Out{i}";
				byte numChs = rdata[b];
				b++;
				for (byte j = 0; j < numChs; j++)
				{
					string inId = $"In{j}";
					Dm.MixList[outId][inId].Gain = rdata[b];
					b++;
				}
			}
		}

		/// <summary>
		/// 咪衰减
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalSrcAtten(byte[] rdata)
		{
			int b = 8;
			Dm.SrcAtten.Value = rdata[b];
		}

		/// <summary>
		/// 尾插音量
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalAsternVol(byte[] rdata)
		{
			int b = 8;
			Dm.AsternVol.Vol = rdata[b];
		}

		/// <summary>
		/// 前面板按键
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalFctr(byte[] rdata)
		{
			int b = 8;
			// Takes two bytes per button from offset 8 and converts each pair into the matching
			// BtnStates slot, so j advances once for every two bytes of i.
			byte[] btnState = new byte[Dm.Fctr.BtnStates.Length * 2];
			Array.Copy(rdata, b, btnState, 0, btnState.Length);
			int j = 0;
			for (byte i = 0; i < btnState.Length; i += 2)
			{
				byte[] bn = new byte[2];
				Array.Copy(btnState, i, bn, 0, bn.Length);
				Dm.Fctr.BtnStates[j] = BitConverter.ToUInt16(bn, 0);
				j++;
			}
		}

		/// <summary>
		/// 前面板按键
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalFctrLearn(byte[] rdata)
		{
			int b = 8;
			// Updates one button only: the index is at byte 8 and its 16-bit state is at bytes 9
			// and 10.
			byte index = rdata[b];
			b += 1;
			Dm.Fctr.BtnStates[index] = BitConverter.ToUInt16(rdata, b);
		}

		/// <summary>
		/// Limit
		/// </summary>
		/// <param name="rdata"></param>
		public static void AnalLimit(byte[] rdata)
		{
			int b = 8;
			b++;
			byte outChId = rdata[b];
			string outId = $"Out{outChId}";
			// The output channel is at byte 9, and Thrd, Attack and Release are signed pairs at
			// 10, 12 and 14; the batch form uses 6-byte records from 10.
			Dm.LimitList[outId].Thrd =BitConverter.ToInt16(rdata, b += 1);
			Dm.LimitList[outId].Attack = BitConverter.ToInt16(rdata, b += 2);
			Dm.LimitList[outId].Release = BitConverter.ToInt16(rdata, b += 2);
		}

		public static void AnalLimits(byte[] rdata)
		{
			int b = 8;
			b++;
			byte count = rdata[b];
			b++;
			for (byte i = 0; i < count; i++)
			{
				string outId = $"Out{i}";
				Dm.LimitList[outId].Thrd = BitConverter.ToInt16(rdata, b);
				Dm.LimitList[outId].Attack = BitConverter.ToInt16(rdata, b += 2);
				Dm.LimitList[outId].Release = BitConverter.ToInt16(rdata, b += 2);
				b += 2;
			}
		}

		public static void AnalLimitSta(byte[] rdata)
		{
			int b = 8;
			// The count is at byte 8, and the pre-increment reads states from byte 9 onward, one
			// byte per output in Out0 order; the clip decoders below use the same layout.
			byte count = rdata[b];
			for (byte i = 0; i < count; i++)
			{
				string outId = $"Out{i}";
				Dm.LmtStaList[outId].State = rdata[b += 1];
			}
		}

		public static void AnalClipsSta(byte[] rdata)
		{
			int b = 8;
			byte count = rdata[b];
			for (byte i = 0; i < count; i++)
			{
				string outId = $"Out{i}";
				Dm.ClipList[outId].State = rdata[b += 1];
			}
		}

		public static void AnalInClipsSta(byte[] rdata)
		{
			int b = 8;
			byte count = rdata[b];
			for (byte i = 0; i < count; i++)
			{
				// Input clip states go into InClipStaList by position rather than by a string key.
				Dm.InClipStaList[i].State = rdata[b += 1];
			}

		}

		public static void AnalVol(byte[] rdata)
		{
			int b = 8;
			// One unsigned volume at bytes 8 and 9; AnalVols instead reads a count at 8 and then
			// 2-byte volumes per output from 9.
			Dm.Vol.Vol = BitConverter.ToUInt16(rdata, b);
		}

		public static void AnalVols(byte[] rdata)
		{
			int b = 8;
			byte count = rdata[b];
			b += 1;
			for (byte i = 0; i < count; i++)
			{
				string outId = $"Out{i}";
				Dm.ChVolList[outId].Vol = BitConverter.ToUInt16(rdata, b);
				b += 2;
			}
		}

		public static void AnalInEq(byte[] rdata)
		{
			int b = 8;
			b++;
			byte inChIndex = rdata[b];
			// The channel byte at 9 is read, but the key is the fixed string "In", so the entry
			// updated does not depend on it; the band layout matches AnalEq.
			string inId = "In";
			byte segment = rdata[b += 1];
			Dm.EqList[inId][segment].Fc = BitConverter.ToUInt16(rdata, b += 2);
			Dm.EqList[inId][segment].Gain = BitConverter.ToInt16(rdata, b += 2);
			Dm.EqList[inId][segment].Q = BitConverter.ToInt16(rdata, b += 2);
			Dm.EqList[inId][segment].Type = rdata[b += 2];
			Dm.EqList[inId][segment].Bypass = rdata[b += 1];
		}

		public static void AnalInEqs(byte[] rdata)
		{
			int b = 8;
			b++;
			byte inChIndex = rdata[b];
			string inId = "In";
			// Same layout as AnalEqs: the count is at byte 10, byte 11 is skipped and 8-byte bands
			// start at 12.
			byte count = rdata[b += 1];
			b += 2;
			for (int i = 0; i < count; i++)
			{
				Dm.EqList[inId][i].Fc = BitConverter.ToUInt16(rdata, b);
				Dm.EqList[inId][i].Gain = BitConverter.ToInt16(rdata, b += 2);
				Dm.EqList[inId][i].Q = BitConverter.ToInt16(rdata, b += 2);
				Dm.EqList[inId][i].Type = rdata[b += 2];
				Dm.EqList[inId][i].Bypass = rdata[b += 1];
				b ++;
			}
		}

		public static void AnalSubVol(byte[] rdata)
		{
			int b = 8;
			// Byte 8 is skipped, and the signed volume is at bytes 9 and 10.
			b += 1;
			Dm.SubVol.Vol = BitConverter.ToInt16(rdata, b);
		}

		public static void AnalInEqEff(byte[] rdata)
		{

			int b = 8;
			// Byte 8 is skipped, and the effect id is the single byte at 9.
			b += 1;
			Dm.InEqEff.EffId = rdata[b];
		}
	}
}
