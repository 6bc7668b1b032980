/*
 * Measures how fast the device renders, turns the result into a quality tier, then moves on to the
 * next scene. On the first Update, DoBenchmark renders the assigned camera in a tight loop for up
 * to one second. It stores the render count in PlayerPrefs so that Start on later launches reuses
 * it, and sets the static Quality. Two Updates later, Continue logs the result, picks a frame-rate
 * cap from the tier, loads the downloader scene and destroys this object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Benchmark : MonoBehaviour
{
    public enum eBenchmarkQuality
    {
        NONE = -1,
        LOW,
        MID,
        HIGH
    }

    private static eBenchmarkQuality m_Quality = eBenchmarkQuality.NONE;
    public static eBenchmarkQuality Quality
    {
        get { return m_Quality; }
    }

    private const int LOW_END_BENCHMARK = 750;
    private const int MID_END_BENCHMARK = 1500;

    private const long SECOND = 10000000; // 1 Tick = 1/10 of a microsecond, so if we count til 10000000, should equal 1 second

    private const string DEBUDGE_TAG = "BENCHMARK";

    private const string SCORE_KEY = "BENCHMARK_SCORE_02";
    private const int WAIT_FOR_FRAMES = 1;

    [SerializeField]
    private Camera m_Camera;

    private int m_Score = -1;
    /// <summary>
    /// -1 means the benchmark has not run yet, so Update calls DoBenchmark first; DoBenchmark then
    /// sets this to 0 and Update counts frames from there.
    /// </summary>
    private int m_FrameCounter = -1;

    private static long PreviousTicks;

    private void Start()
    {
        m_Score = PlayerPrefs.GetInt(SCORE_KEY, -1);
    }

    private void Update()
    {
        if (m_FrameCounter >= 0)
        {
            // With WAIT_FOR_FRAMES at 1, a counter of 0 only increments, so Continue runs two
            // Updates after DoBenchmark.
            if (m_FrameCounter == WAIT_FOR_FRAMES)
            {
                Continue();
            }
            m_FrameCounter++;
        }
        else
        {
            DoBenchmark();
        }
    }

    public static void MarkTicks(string location)
    {
        long deltaTicks = DateTime.Now.Ticks - PreviousTicks;
        float deltaTime = deltaTicks / (float) SECOND;

        Debudge.Log(DEBUDGE_TAG, string.Format("{0}; Ticks since last check: {1}", location, deltaTime.ToString("F5")));

        PreviousTicks = DateTime.Now.Ticks;
    }

    private void DoBenchmark()
    {
        if (m_Score < 0)
        {
            long ticks = DateTime.Now.Ticks;
            // m_Score starts at -1, so unless the second runs out first, the loop ends at 1501
            // after 1502 renders; a run that hits this cap always rates HIGH.
            while (m_Score <= MID_END_BENCHMARK && DateTime.Now.Ticks - ticks < SECOND)
            {
                m_Camera.Render();
                m_Score++;
            }
            PlayerPrefs.SetInt(SCORE_KEY, m_Score);
        }

        MarkTicks("Benchmark.Done");

        m_Quality = GetBenchmarkResult();
        m_FrameCounter = 0;
    }

    private eBenchmarkQuality GetBenchmarkResult()
    {
        if (m_Score < LOW_END_BENCHMARK)
        {
            return eBenchmarkQuality.LOW;
        }
        else if (m_Score < MID_END_BENCHMARK)
        {
            return eBenchmarkQuality.MID;
        }

        return eBenchmarkQuality.HIGH;
    }

    private void Continue()
    {
        Debudge.Log(DEBUDGE_TAG, "Benchmark Score: " + m_Score + " || Benchmark Quality: " + m_Quality);

        Application.targetFrameRate = ( m_Quality == eBenchmarkQuality.HIGH ) ? 60 : 30;
        SceneManager.LoadScene("Scenes/OBBDownloader");
        Destroy(gameObject);
    }
}
