/*
 * Checks that values saved through DataStore outlive an engine reset on the same directory, and
 * that a data file keeps a non-ASCII name.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SavingTests
{
	[Fact]
	public void SavedValueSurvivesARestart()
	{
		string dir = Path.Combine(Path.GetTempPath(), "carom-tests", Path.GetRandomFileName());
		// A second Reset on the same directory acts as a relaunch, after PlayerPrefs.Save has
		// written the values.
		Engine.Reset(dir);
		DataStore.Save("score1", 4242);
		DataStore.Save("blanche1", new Vector3(1.5f, -2, 0));
		PlayerPrefs.Save();

		Engine.Reset(dir);
		Assert.Equal(4242, DataStore.Load<int>("score1"));
		Assert.Equal(new Vector3(1.5f, -2, 0), DataStore.Load<Vector3>("blanche1"));

		// A data file keeps a name that ASCII lacks.
		DataStore.SaveToFile("savingtest", new List<City> { new City { name = "Besançon" } });
		Assert.Equal("Besançon", DataStore.LoadFromFile<List<City>>("savingtest")[0].name);
		// The file is deleted so that later runs start without it.
		File.Delete(Path.Combine(Application.dataPath, "Resources", "system", "savingtest.txt"));
	}
}
