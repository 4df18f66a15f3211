using System;
using torneTec.Common.Foundation.NativeFunctionsImporter;

namespace torneTec.PlatformManagement.FeatureProvider.IxvaZo
{
  /// <summary>
  /// Measures elapsed time since Reset, in seconds with the performance counter or in milliseconds
  /// with the tick-count fallback.
  /// </summary>
  public class DSCWatch
  {
    bool m_bHighRes;
    double m_dFrequency;
    long m_liPerformanceCount1;
    long m_liPerformanceCount2;

    public DSCWatch()
    {
      long lFreq;
      if (NativeFunctionsImporter.QueryPerformanceFrequency(out lFreq))
      {
        m_bHighRes = true;
        m_dFrequency = lFreq;
        // Stored as the reciprocal so stamp can multiply instead of divide; a frequency of
        // 1,000,000 gives 0.000001 seconds per count.
        m_dFrequency = 1.0 / m_dFrequency;
      }
      else
      {
        m_bHighRes = false;
      }
      m_liPerformanceCount1 = 0;
      m_liPerformanceCount2 = 0;
    }

    /// <summary>
    /// Returns elapsed time since the last Reset without moving the start point, so repeated calls
    /// grow.
    /// </summary>
    public double stamp()
    {
      double lfResult;

      if (m_bHighRes)
      {
        long l;
        NativeFunctionsImporter.QueryPerformanceCounter(out l);
        m_liPerformanceCount2 = l;

        // Count difference times seconds per count; 2,500,000 counts at 1,000,000 per second gives
        // 2.5 seconds.
        long sub = m_liPerformanceCount2 - m_liPerformanceCount1;
        lfResult = sub;
        lfResult *= m_dFrequency;
      }
      else
      {
        m_liPerformanceCount2 = Environment.TickCount;

        // Environment.TickCount can go negative after wraparound, so the start can exceed the
        // current tick here; the start is moved back by the wrap span of 2^32 ticks.
        if (m_liPerformanceCount1 > m_liPerformanceCount2)
        {
          m_liPerformanceCount1 -= 0x100000000L;
        }

        lfResult = m_liPerformanceCount2 - m_liPerformanceCount1;
      }
      return lfResult;
    }

    /// <summary>
    /// Reset takes its start from the performance counter, or from the tick count when the
    /// tick-count fallback is active.
    /// </summary>
    public void Reset()
    {
      m_liPerformanceCount1 = 0;
      if (m_bHighRes)
      {
        NativeFunctionsImporter.QueryPerformanceCounter(out m_liPerformanceCount1);
      }
      else
      {
        m_liPerformanceCount1 = Environment.TickCount;
      }
      m_liPerformanceCount2 = 0;
      stamp();
    }
  }
}
