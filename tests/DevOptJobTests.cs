// Job of 002_DevOpt as the app joins it: BleService connects through the Plugin.BLE stand-in to
// the stand-in amplifier, BleOpt's send loop carries AmFunBuild's frames, and the replies are
// parsed into CSysMess.Dm.
using DevOpt;
using Plugin.BLE;
using Xunit;

public class DevOptJobTests
{
    [Fact]
    public async Task FramesReachTheAmplifierAndItsAnswerIsParsedIntoTheModel()
    {
        var amp = CrossBluetoothLE.Amplifier;
        var ble = new BleService();
        BleOpt.Ble = ble;
        await ble.StartScanningAsync();
        await ble.ConnectToDeviceAsync(Assert.Single(ble.Devices));
        BleOpt.SendStart();
        CSysMess.Dm = new DevMess { Online = true, DevInfo = new M_Info { ProId = 0xF183 }, MainGain = new M_Gain { Gain = 77, Mute = 1 } };
        try
        {
            amp.ClearReceived();
            byte[] set = null, get = null;
            AmFunBuild.MasterVolSet(0xF183, new M_Gain { Gain = -1250, Mute = 1 }, true, ref set);
            AmFunBuild.MasterVolGet(0xF183, true, ref get);
            for (int i = 0; i < 200 && amp.Received.Count < 2; i++) await Task.Delay(10);
            Assert.Equal(new[] { set, get }, amp.Received);
            // The stand-in answers a read with the request's payload and zeros: Gain 0, Mute 0.
            for (int i = 0; i < 200 && CSysMess.Dm.MainGain.Gain != 0; i++) await Task.Delay(10);
            Assert.Equal(0, CSysMess.Dm.MainGain.Gain);
            Assert.Equal(0, CSysMess.Dm.MainGain.Mute);
        }
        finally
        {
            CSysMess.Dm.Online = false;
            await ble.DisconnectDeviceAsync();
        }
    }
}
