/*
 * Covers the Benchmark component's two start-ups, each pumped for three frames. A saved score
 * under BENCHMARK_SCORE_02 sets quality and frame rate directly and moves on to the OBB downloader
 * scene. With no saved score, rendering runs and the score it reaches is saved. A
 * BenchmarkActivation limited to HIGH is then checked against the result.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// F17: the benchmark scene turns the saved score into a quality and frame rate, then loads the
/// OBB downloader scene.
/// </summary>
public class BenchmarkTests : GameTest
{
  [Fact]
  public void SavedScoreSetsQualityAndFrameRateThenLoadsTheDownloader()
  {
    // Per the asserts below, a score of 1000 gives MID quality and 30 frames per second.
    PlayerPrefs.SetInt("BENCHMARK_SCORE_02", 1000);
    Benchmark benchmark = new GameObject("Benchmark").AddComponent<Benchmark>();
    Frames(3);
    Assert.Equal(Benchmark.eBenchmarkQuality.MID, Benchmark.Quality);
    Assert.Equal(30, Application.targetFrameRate);
    // GetSceneByName drops the folder part, so Scenes/OBBDownloader matches a scene loaded as
    // OBBDownloader.
    Assert.True(SceneManager.GetSceneByName("Scenes/OBBDownloader").isLoaded);
    // A single-mode load destroys root objects, and a destroyed Unity object compares equal to
    // null.
    Assert.True(benchmark == null);
  }

  [Fact]
  public void FirstRunRendersUntilHighAndSavesTheScore()
  {
    GameObject root = new GameObject("Benchmark");
    Benchmark benchmark = root.AddComponent<Benchmark>();
    Wiring.Set(benchmark, "m_Camera", root.AddComponent<Camera>());
    BenchmarkActivation highOnly = new GameObject("HighOnly").AddComponent<BenchmarkActivation>();
    Wiring.Set(highOnly, "m_Qualities", new List<Benchmark.eBenchmarkQuality> { Benchmark.eBenchmarkQuality.HIGH });
    Frames(3);
    // Per the asserts below, the saved 1501 gives HIGH quality and 60 frames per second.
    Assert.Equal(1501, PlayerPrefs.GetInt("BENCHMARK_SCORE_02"));
    Assert.Equal(Benchmark.eBenchmarkQuality.HIGH, Benchmark.Quality);
    Assert.Equal(60, Application.targetFrameRate);
    highOnly.CheckActivation();
    // The object listed only for HIGH stays active because the run ended at HIGH.
    Assert.True(highOnly.gameObject.activeSelf);
  }
}
