using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using IxroVio.Helpers;
using Xunit;

namespace IxroVio.Tests
{
    // The files and pictures area's jobs through the data layer: the file manager (FileManager, FLDRItem)
    // reads a case's folder and a file of it, and the case pictures' thumbnail cache that the case and warehouse cards read
    // and the picture viewer writes (ImageCacheHelper).
    [Collection("server")]
    public class FilesImagesTests
    {
        private readonly ServerFixture server;

        public FilesImagesTests(ServerFixture server)
        {
            this.server = server;
        }

        private static async Task<(long env, byte[] data, string url)> CaseWithPicture(ServerFixture server, string name)
        {
            long env = server.NewCase("Honda", "Civic");
            byte[] data = Enumerable.Range(0, 300).Select(i => (byte)(i * 7)).ToArray();
            var it = new AddInfoItem { env_id = env, type = 0, reference = 0, prec_id = 1, note = "" };
            Assert.True(await DataReader.SendPicToDC(it, name, data));
            return (env, data, "/dl/0/" + env + "/0/" + name);
        }

        [Fact]
        public async Task FileManagerReadsTheCaseFolderAndItsFile()
        {
            var (env, data, url) = await CaseWithPicture(server, "front.jpg");
            // the case menu's CaseFolder opens the file manager on the case's folder
            var kind = Assert.Single((await DataReader.ReadCaseFolder(env)).List);
            Assert.Equal(("Pre-condition", FolderItemType.Folder), (kind.Name, kind.type));
            var file = Assert.Single(kind.List);
            Assert.Equal(("front.jpg", "jpg", FolderItemType.File, url), (file.Name, file.Ext, file.type, file.Url));

            Assert.Equal(data, await DataReader.ReadRFileFM(file));

            file.Url = "/dl/0/" + env + "/0/missing.jpg";
            Assert.Empty(await DataReader.ReadRFileFM(file));
        }

        [Fact]
        public async Task CaseThumbnailIsCachedAndTheViewersRotatedOneReplacesIt()
        {
            string folder = DefaultData.Instance.cFolder;
            DefaultData.Instance.cFolder = Path.Combine(server.DataDir, "client");
            try
            {
                var (env, data, url) = await CaseWithPicture(server, "rear.jpg");
                var item = Assert.Single(await DataReader.ReadOneItem(env));
                Assert.Equal(url, item.imageUrl);

                // the case window reads the cases' thumbnails into the cache; the cards look them up by this name
                await ImageCacheHelper.LoadCacheThumb(new List<WFItem> { item });
                string card = Path.Combine(DefaultData.Instance.cFolder, WFSettings.Instance.FolderCache,
                    ImageCacheHelper.GetNameImage(item.imageUrl.Replace(".jpg", "_m")));
                Assert.Equal(data, File.ReadAllBytes(card));

                // the picture viewer saves the rotated thumbnail under the picture's full address
                byte[] rotated = { 1, 2, 3, 4 };
                Assert.True(ImageCacheHelper.SaveFileToCache(rotated, ImageCacheHelper.GetNameThumb(DefaultData.Instance.URI + url)));
                Assert.Equal(rotated, File.ReadAllBytes(card));

                // a cached thumbnail is not read again
                await ImageCacheHelper.LoadCacheThumb(new List<WFItem> { item });
                Assert.Equal(rotated, File.ReadAllBytes(card));
            }
            finally
            {
                DefaultData.Instance.cFolder = folder;
            }
        }

        [Fact]
        public async Task ThumbnailTheServerDoesNotHaveIsNotCached()
        {
            string folder = DefaultData.Instance.cFolder;
            DefaultData.Instance.cFolder = Path.Combine(server.DataDir, "client2");
            try
            {
                long env = server.NewCase("Kia", "Rio");
                var item = Assert.Single(await DataReader.ReadOneItem(env));
                item.imageUrl = "/dl/0/" + env + "/0/gone.jpg";

                await ImageCacheHelper.LoadCacheThumb(new List<WFItem> { item });
                Assert.False(File.Exists(Path.Combine(DefaultData.Instance.cFolder, WFSettings.Instance.FolderCache,
                    ImageCacheHelper.GetNameImage(item.imageUrl.Replace(".jpg", "_m")))));
            }
            finally
            {
                DefaultData.Instance.cFolder = folder;
            }
        }
    }
}
