/*
 * Tracks a level's waves as a fixed array plus a cursor to the current wave. StartNextWave
 * advances the cursor and sets the finish flag once the cursor passes the last wave. After that,
 * GetCurrentWave must not be called, because the cursor then equals the array length.
 */
using UnityEngine;

public class Level
{
    //波数，总共有几波
    private int count;
    private WaveConfig[] waveConfigs;
    
    //当前波
    private int currentWave;

    private bool finish;

    public Level(int waveCount)
    {
        this.count = waveCount;
        waveConfigs = new WaveConfig[count];
    }

    public void SetWave(WaveConfig wave, int index)
    {
        waveConfigs[index] = wave;
    }

    public WaveConfig GetCurrentWave()
    {
        return waveConfigs[currentWave];
    }

    public WaveConfig GetNextWave()
    {
        // With 3 waves and currentWave at 2 there is no next wave, so null is returned.
        if (currentWave >= count - 1) //最后一波了
        {
            return null;
        }
        return waveConfigs[currentWave + 1];
    }

    public WaveConfig[] GetWaves()
    {
        return waveConfigs;
    }

    public WaveConfig GetLastestWave()
    {
        if (currentWave <= 0)
        {
            return null;
        }
        return waveConfigs[currentWave -1];
    }

    public void StartNextWave()
    {
        currentWave ++;
        if (currentWave == count)
        {
            finish = true;
        }
    }

    public bool IsFinish()
    {
        return finish;
    }
}
