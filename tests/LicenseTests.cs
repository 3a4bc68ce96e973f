using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Ixtelin.Emily.Common;
using Ixtelin.License;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Stubs;
using Xunit;

namespace Tests
{
    public class LicenseTests
    {
        const string Server = "http://localhost:18086";
        static readonly MachineID Machine = new MachineID { MacAddress = "00-11", VolumeSerialNumber = "AB-12", SystemOSId = "os1" };

        static IxtelinLicenseClient Client(string server) =>
            new IxtelinLicenseClient { ServerUrl = server, UserUUID = "u1", UserToken = "t1", AppID = "a1", ServiceCode = "s1" };

        static IxtelinLicenseRequestException Refusal<T>(Func<Task<T>> call) =>
            Assert.Throws<IxtelinLicenseRequestException>(() => call().GetAwaiter().GetResult());

        [Fact]
        public void LicenseClient_MapsEachRefusal()
        {
            using (new LicenseServer(Server + "/"))
            {
                var client = Client(Server);
                foreach (var refusal in new[]
                {
                    Refusal(() => client.RegisterAsync("CODE")),
                    Refusal(() => client.GetCurrentLicenseAsync(Machine)),
                    Refusal(() => client.GetLicenseAsync(new DeviceIdentity { SerialNumber = "SN" })),
                    Refusal(() => client.RegisterFreeTrialAsync(Machine)),
                })
                {
                    Assert.Equal(-7, refusal.ResultCode);
                    Assert.Equal(0, refusal.ErrorNumber);
                    Assert.NotEqual(DateTime.MinValue, refusal.Time);
                }
                Assert.True(client.IsRegisteredFreeTrialAsync(Machine).Result);
            }
        }

        [Fact]
        public void StoreClient_MapsStoreErrorToResultCode()
        {
            using (new LicenseServer(Server + "/"))
            {
                var client = new IxtelinLicenseClient1 { ServerUrl = Server + "/api/v1", UserUUID = "u1", UserToken = "t1", AppID = "a1", ServiceCode = "s1" };
                foreach (var refusal in new[] { Refusal(() => client.RegisterAsync("CODE")), Refusal(() => client.GetCurrentLicenseAsync(Machine)) })
                {
                    Assert.Equal(-7, refusal.ResultCode);
                    Assert.Equal(HttpStatusCode.OK, refusal.HttpStatusCode);
                }
                // no server at all: the client maps the failed request to an HTTP error
                client.ServerUrl = "http://localhost:1/api/v1";
                Assert.Equal(HttpStatusCode.ExpectationFailed, Refusal(() => client.RegisterAsync("CODE")).HttpStatusCode);
            }
        }

        [Fact]
        public void LicenseClient_MalformedReplyOrMissingUser_Throws()
        {
            // the stats stand-in answers an unknown path with a plain-text 404
            using (new StatsServer("http://localhost:18087/"))
            {
                var refusal = Refusal(() => Client("http://localhost:18087").RegisterAsync("CODE"));
                Assert.Equal(HttpStatusCode.NotFound, refusal.HttpStatusCode);
                Assert.StartsWith("Unkown format data:", refusal.ErrorMessage);
            }
            var noUser = Client(Server);
            noUser.UserUUID = null;
            Assert.Throws<InvalidOperationException>(() => noUser.RegisterAsync("CODE").GetAwaiter().GetResult());
        }

        [Fact]
        public void PemService_LoadsPublicKeyAndDecryptsAes()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = generator.GenerateKeyPair();
            var pem = Path.Combine(TestEnv.NewDir(), "key.pem");
            using (var writer = new StreamWriter(pem))
                new PemWriter(writer).WriteObject(pair.Public);
            var signer = new Pkcs1Encoding(new RsaEngine());
            signer.Init(true, pair.Private);
            var secret = Encoding.UTF8.GetBytes("0123456789abcdef");
            var signed = signer.ProcessBlock(secret, 0, secret.Length);

            var rsa = PEMKeyService.GetRsaPublicProviderFromPem(pem);
            Assert.Equal(secret, rsa.PublicDecrypt(signed, OpenSSL.Crypto.RSA.Padding.PKCS1));
            Assert.Null(PEMKeyService.GetRsaPublicProviderFromPem(pem + ".missing"));

            using (var aes = Aes.Create())
            {
                aes.KeySize = 128;
                var plain = Encoding.UTF8.GetBytes("{\"purchases\":[]}");
                var encrypted = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                Assert.Equal("{\"purchases\":[]}", PEMKeyService.AESDecrypt(Convert.ToBase64String(encrypted), aes.Key, aes.IV));
            }
        }

        [Fact]
        public void DeviceFingerprint_StableForSameIdentity()
        {
            var toFingerprint = typeof(IxtelinLicenseClient).Assembly.GetType("Ixtelin.License.Commons.MachineIDExtensions").GetMethod("ToDeviceFingerprintBase64");
            Func<MachineID, string> fingerprint = id => (string)toFingerprint.Invoke(null, new object[] { id });
            var same = new MachineID { MacAddress = "00-11", VolumeSerialNumber = "AB-12", SystemOSId = "os1" };

            Assert.Equal(fingerprint(Machine), fingerprint(same));
            same.VolumeSerialNumber = "AB-13";
            Assert.NotEqual(fingerprint(Machine), fingerprint(same));
            Assert.Equal("00-11_AB-12_os1", Encoding.UTF8.GetString(Convert.FromBase64String(fingerprint(Machine))));
        }
    }
}
