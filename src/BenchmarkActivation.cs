/*
 * Shows or hides its GameObject depending on whether Benchmark.Quality is in a configured list;
 * before the benchmark runs, Quality is NONE, so only lists containing NONE stay shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class BenchmarkActivation : MonoBehaviour
{
    [Header("Awake")]
    [SerializeField]
    private bool m_ActivateOnAwake;

    [Header("Quality")]
    [SerializeField]
    private List<Benchmark.eBenchmarkQuality> m_Qualities;

    private void Awake()
    {
        if (m_ActivateOnAwake)
        {
            CheckActivation();
        }
    }

    public void CheckActivation()
    {
        gameObject.SetActive(m_Qualities.Contains(Benchmark.Quality));
    }
}
