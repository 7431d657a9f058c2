/*
 * Checks the local-data helpers one at a time: the saved profile's round trip and its fallback,
 * language lookup, the bad-word filter, model lookup in GlobalRes, and microphone record files.
 * Tests that touch saved data or GlobalRes begin with TestSetup.Fresh. The language test calls
 * Read before Init and then switches language only by writing data.language.
 */
using Assets.Game.Scripts;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        [Fact]
        public void SaveIsReadBackWithTheChosenLanguage()
        {
            TestSetup.Fresh();
            GameLocalDataHelper.Instance.Read();
            // Gold, an extra car and the language are changed, saved and read back. The owned cars
            // read back as 1 and 3, so car 1 is already owned before car 3 is added.
            GameLocalDataHelper.Instance.data.gold = 321;
            GameLocalDataHelper.Instance.data.ownedCarIDs.Add(3);
            GameLocalDataHelper.Instance.data.language = (int)GameLanguageType.cn;
            GameLocalDataHelper.Instance.Save();

            GameLocalDataHelper.Instance.Read();

            GameLocalData data = GameLocalDataHelper.Instance.data;
            Assert.Equal(321, data.gold);
            Assert.Equal(new[] { 1, 3 }, data.ownedCarIDs.ToArray());
            Assert.Equal((int)GameLanguageType.cn, data.language);
        }

        [Theory]
        [InlineData("")]
        [InlineData("{not json")]
        public void EmptyOrBrokenSaveGivesANewProfile(string stored)
        {
            TestSetup.Fresh();
            // Both an empty string and an unparsable string under the "_data" key must give the
            // default profile: no gold, car 1 only, the default best time, and English.
            PlayerPrefs.SetString("_data", stored);

            GameLocalDataHelper.Instance.Read();

            GameLocalData data = GameLocalDataHelper.Instance.data;
            Assert.Equal(0, data.gold);
            Assert.Equal(new[] { 1 }, data.ownedCarIDs.ToArray());
            Assert.Equal(GameLocalData.DEFAULT_BEST_TIME_OCCUPY_MODE, data.bestTimeOccupyMode);
            Assert.Equal((int)GameLanguageType.en, data.language);
        }

        [Fact]
        public void LanguageFollowsTheSettingAndMissingKeysShowNone()
        {
            TestSetup.Fresh();
            GameLocalDataHelper.Instance.Read();
            LanguageHelper.Instance.Init();

            // The result follows data.language as it stands at each call. A missing key gives
            // "None" through GetString and "无" through GetCN.
            GameLocalDataHelper.Instance.data.language = (int)GameLanguageType.en;
            Assert.Equal("SHOP", LanguageHelper.Instance.GetString("SHOP"));

            GameLocalDataHelper.Instance.data.language = (int)GameLanguageType.cn;
            Assert.Equal("商店", LanguageHelper.Instance.GetString("SHOP"));
            Assert.Equal("None", LanguageHelper.Instance.GetString("NO SUCH KEY"));
            Assert.Equal("无", LanguageHelper.Instance.GetCN("NO SUCH KEY"));
        }

        [Fact]
        public void BadWordsAreFoundInAnyCase()
        {
            // Matching ignores letter case and finds the word inside surrounding text, while an
            // ordinary name passes.
            BadWordFilterHelper.Instance.Init();

            Assert.True(BadWordFilterHelper.Instance.IsContainsBadWord("xxFuCkxx"));
            Assert.False(BadWordFilterHelper.Instance.IsContainsBadWord("P1234"));
        }

        [Fact]
        public void GlobalResFindsModelsByIdAndProduct()
        {
            TestSetup.Fresh();
            CarModel car = ScriptableObject.CreateInstance<CarModel>();
            car.id = 7;
            car.productID = "car.seven";
            MapModel map = ScriptableObject.CreateInstance<MapModel>();
            map.id = 2;
            // Adding the component is enough for Instance to return it. Id and product lookups
            // find the car, unknown ids give null, and with a single car the random pick must be
            // that car.
            GlobalRes res = new GameObject("GlobalRes").AddComponent<GlobalRes>();
            res.CarModels = new[] { car };
            res.MapModels = new[] { map };

            Assert.Same(res, GlobalRes.Instance);
            Assert.Same(car, GlobalRes.Instance.GetCarModel(7));
            Assert.Same(car, GlobalRes.Instance.GetCarModel("car.seven"));
            Assert.Null(GlobalRes.Instance.GetCarModel(8));
            Assert.True(GlobalRes.Instance.CarModelContains(7));
            Assert.Same(map, GlobalRes.Instance.GetMapModel(2));
            Assert.Null(GlobalRes.Instance.GetMapModel(-1));
            Assert.Same(car, GlobalRes.Instance.GetRandomCarModel());
        }

        [Fact]
        public void MicrophoneRecordIsSavedListedAndDeleted()
        {
            MicrophoneHelper mic = MicrophoneHelper.Instance;
            mic.Init();
            // Earlier records are deleted first so the count is exactly one. The records list may
            // be null, which is why an empty array stands in.
            foreach (AudioClip old in mic.records ?? new AudioClip[0])
                mic.DeleteRecord(old.name);

            AudioClip clip = mic.StartRecord(false, 1);
            mic.EndRecord();
            mic.SaveRecord(clip);
            mic.UpdateRecords();

            // The saved clip is listed under a name ending in the record extension, with the same
            // sample count. After deletion, RecordsIsNullOrEmpty must report true.
            Assert.Single(mic.records);
            Assert.EndsWith(mic.recordFileExtension, mic.records[0].name);
            Assert.Equal(clip.samples, mic.records[0].samples);

            mic.DeleteRecord(mic.records[0].name);
            mic.UpdateRecords();
            Assert.True(mic.RecordsIsNullOrEmpty());
        }
    }
}
