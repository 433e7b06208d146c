/*
 * Static helpers shared across the game: range wrapping, one-step array rotation, eased and linear
 * blending for floats, vectors and colors, random clip playback through the GameManager, time and
 * bitmask formatting, word wrapping, and thin GameObject activation wrappers. The methods keep no
 * state between calls; zeroBounds is the only static field.
 */
using UnityEngine;

public class GameUtils
{
    /// <summary>
    /// A mutable static field shared by all callers; Bounds is a struct, so reading it gives a
    /// copy.
    /// </summary>
    public static Bounds zeroBounds = new Bounds(Vector3.zero, Vector3.zero);

    /// <summary>
    /// A value outside min..max jumps to the opposite end instead of wrapping by the overshoot:
    /// with min 0 and max 3, both 4 and 9 give 0, and -1 gives 3. Values at min or max are kept.
    /// </summary>
    public static int Wrap(int val, int min, int max)
    {
        if (val < min)
        {
            val = max;
        }
        else if (val > max)
        {
            val = min;
        }
        return val;
    }

    public static float Wrap(float val, float min, float max)
    {
        if (val < min)
        {
            val = max;
        }
        else if (val > max)
        {
            val = min;
        }
        return val;
    }

    /// <summary>
    /// Rotates in place by one slot. A positive dir moves elements toward the front, so [1,2,3]
    /// becomes [2,3,1]. Zero or a negative dir moves them toward the back, so [1,2,3] becomes
    /// [3,1,2]. Only the sign of dir matters.
    /// </summary>
    public static void RotateArray(ref int[] array, int dir)
    {
        int maxIdx = array.Length - 1;
        if (dir > 0)
        {
            int temp = array[0];
            for (int i = 0; i < maxIdx; ++i)
            {
                array[i] = array[i + 1];
            }
            array[maxIdx] = temp;
        }
        else
        {
            int temp = array[maxIdx];
            for (int i = maxIdx; i > 0; --i)
            {
                array[i] = array[i - 1];
            }
            array[0] = temp;
        }
    }

    /// <summary>
    /// Eases with the smoothstep curve 3t²−2t³ on t = step/totalSteps, so the change starts and
    /// ends slowly: step 1 of 4 gives t 0.25, eased to 0.15625. t is not clamped here.
    /// </summary>
    public static float SmoothStep(float current, float target, float step, float totalSteps)
    {
        float t = step / totalSteps;
        t = t * t * (3f - 2f * t);
        return target * t + current * (1f - t);
    }

    /// <summary>
    /// Same curve with t given directly. t at or below 0 returns current and t at or above 1
    /// returns target, so the result stays between them; t 0.5 eases to the midpoint.
    /// </summary>
    public static float SmoothStep(float current, float target, float t)
    {
        if (t <= 0f)
        {
            return current;
        }
        else if (t >= 1f)
        {
            return target;
        }
        t = t * t * (3f - 2f * t);
        return target * t + current * (1f - t);
    }

    /// <summary>
    /// Applies the step-based eased weight to x, y and z alike.
    /// </summary>
    public static Vector3 SmoothStep(Vector3 current, Vector3 target, float step, float totalSteps)
    {
        float t = step / totalSteps;
        t = t * t * (3f - 2f * t);
        return new Vector3(target.x * t + current.x * (1f - t), 
            target.y * t + current.y * (1f - t),
            target.z * t + current.z * (1f - t));
    }

    public static Vector3 SmoothStep(Vector3 current, Vector3 target, float t)
    {
        if (t <= 0f)
        {
            return current;
        }
        else if (t >= 1f)
        {
            return target;
        }
        t = t * t * (3f - 2f * t);
        return new Vector3(target.x * t + current.x * (1f - t), 
            target.y * t + current.y * (1f - t),
            target.z * t + current.z * (1f - t));
    }

    /// <summary>
    /// Blends all four channels, alpha included, after clamping t to 0..1, so t 2 returns target.
    /// </summary>
    public static Color Lerp(Color cur, Color target, float t)
    {
        Color ret = cur;

        t = Mathf.Clamp01(t);

        ret.r = cur.r + (target.r - cur.r) * t;
        ret.g = cur.g + (target.g - cur.g) * t;
        ret.b = cur.b + (target.b - cur.b) * t;
        ret.a = cur.a + (target.a - cur.a) * t;

        return ret;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index is always valid; a
    /// null or empty array plays nothing.
    /// </summary>
    public static void PlayRandomSound(AudioClip[] sounds, float volume, float delay = 0, float pitchVariance = 1)
    {
        if (sounds != null)
        {
            if (sounds.Length > 0)
            {
                int index = Random.Range(0, sounds.Length);
                GameManager.Instance.PlaySound(sounds[index], volume, EmitterChannel.Any, delay, pitchVariance, false);
            }
        }
    }

    public static void PlayRandomSound(AudioClip[] sounds)
    {
        PlayRandomSound(sounds, 0.8f, 0f, 1f);
    }

    public static void PlayRandomSoundAt(Vector3 position, AudioClip[] sounds, float volume, float delay = 0, float pitchVariance = 1)
    {
        if (sounds.Length > 0)
        {
            int index = Random.Range(0, sounds.Length);
            GameManager.Instance.PlaySoundAt(position, sounds[index], volume, EmitterChannel.Any, delay, pitchVariance, false);
        }
    }

    public static void PlayRandomSoundAt(Vector3 position, AudioClip[] sounds)
    {
        PlayRandomSoundAt(position, sounds, 0.8f, 0f, 1f);
    }

    public static AudioClip GetRandomSound(AudioClip[] sounds)
    {
        if (sounds.Length > 0)
        {
            return sounds[Random.Range(0, sounds.Length)];
        }
        return null;
    }

    /// <summary>
    /// Avoids repeating lastUsedIdx. With two clips it alternates, with one clip it returns 0, and
    /// otherwise it redraws until the index differs. The default -1 matches no index, so the first
    /// draw is kept.
    /// </summary>
    public static int GetRandomIndex(AudioClip[] sounds, int lastUsedIdx = -1)
    {
        if (sounds.Length == 2)
        {
            if (lastUsedIdx == 0)
            {
                return 1;
            }
            else if (lastUsedIdx == 1)
            {
                return 0;
            }
        }

        int index = lastUsedIdx;
        while (index == lastUsedIdx)
        {
            index = Random.Range(0, sounds.Length);
            if (sounds.Length == 1)
            {
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Unclamped, so t outside 0..1 extrapolates: from 0 to 10 with t 1.5 gives 15.
    /// </summary>
    public static float VLerp(float from, float to, float t)
    {
        return from + ((to - from) * t);
    }

    /// <summary>
    /// Truncates to whole hundredths and prints with a leading space: 75.5 s is 7550, which gives 1
    /// minute, 15 seconds and 50, printed as " 01:15.50". Minutes are not capped at 59.
    /// </summary>
    public static string FormatTime(float _time)
    {
        int time = (int)(_time * 100.0f);
        int minutes = time / (60 * 100);
        int seconds = (time % (60 * 100)) / 100;
        int centiSeconds = time % 100;
        return string.Format(" {0:00}:{1:00}.{2:00}", minutes, seconds, centiSeconds);
    }

    /// <summary>
    /// Counts right shifts until the value reaches zero, giving the position of the highest set
    /// bit. 8 goes 4, 2, 1, 0 and returns 3, and 12 also returns 3. 0 and 1 return 0, as does a
    /// negative mask, because it stays negative when shifted.
    /// </summary>
    public static int BitMaskToIndex(int bitmask)
    {
        int idx = -1;
        do
        {
            ++idx;
        } while ((bitmask >>= 1) > 0);
        return idx;
    }

    public static string WordWrapText(string _text, int _lineLength)
    {
        string szTempText = _text;

        // A period's double space is swapped for a marker so the collapse below keeps it; newlines
        // turn into spaces. Each Replace is one pass, so three spaces end up as two.
        szTempText = szTempText.Replace(".  ", ".__");
        szTempText = szTempText.Replace("\n", " ");
        szTempText = szTempText.Replace("  ", " ");
        szTempText = szTempText.Replace(".__", ".  ");

        // Looks back from each boundary for the last space and puts a newline before it, so the
        // next line starts with that space; i restarts from the break, so the next boundary is
        // measured from there.
        for (int i = _lineLength; i < szTempText.Length; i += _lineLength)
        {
            int nPos = szTempText.LastIndexOf(" ", i);

            if (nPos > 0 && szTempText[nPos - 1] != '\n')
            {
                szTempText = szTempText.Substring(0, nPos) + "\n" + szTempText.Substring(nPos, szTempText.Length - nPos);
                i = nPos;
            }
        }

        // <break> markers become newlines only after wrapping, so their characters count toward
        // line length.
        szTempText = szTempText.Replace("<break>", "\n");

        return szTempText;
    }

    /// <summary>
    /// Rebuilds lines word by word and returns one string per line. A "&lt;break&gt;" token in any
    /// letter case ends the line and adds an empty one. Each word carries a trailing space that
    /// counts toward the limit, and a line is flushed before a word that would push it past
    /// _lineLength.
    /// </summary>
    public static string[] WordWrapReaderText(string _text, int _lineLength)
    {
        string[] splitText = _text.Split(new string[] { " ", "\n" }, System.StringSplitOptions.None);

        System.Collections.Generic.List<string> resultList = new System.Collections.Generic.List<string>();
        System.Text.StringBuilder currLine = new System.Text.StringBuilder();
        for (int i = 0; i < splitText.Length; ++i)
        {
            string currStr = splitText[i];
            if (currStr.ToLower() == "<break>")
            {
                // Break
                if (currLine.Length > 0)
                {
                    resultList.Add(currLine.ToString());
                    currLine.Length = 0;
                }

                resultList.Add(string.Empty);
            }
            else
            {
                if (currLine.Length + currStr.Length > _lineLength)
                {
                    resultList.Add(currLine.ToString());
                    currLine.Length = 0;
                }

                currLine.Append(currStr + " ");
            }
        }

        // The loop flushes only on overflow or a break, so the last line is added here.
        if (currLine.Length > 0)
        {
            resultList.Add(currLine.ToString());
        }

        return resultList.ToArray();
    }

    /// <summary>
    /// Lowercases the text and moves each digit to code 242 plus its value, so '0' becomes 242 and
    /// '9' becomes 251.
    /// </summary>
    public static string ConvertToSpecialLowercase(string _text)
    {
        char[] lowercaseText = _text.ToLower().ToCharArray();
        for (int i = 0; i < lowercaseText.Length; ++i)
        {
            if (char.IsDigit(lowercaseText[i]))
            {
                lowercaseText[i] = (char)(242 + (lowercaseText[i] - '0'));
            }
        }

        return new string(lowercaseText);
    }

    public static void SetActiveRecursively(GameObject _gameObject, bool _active)
    {
        _gameObject.SetActive(_active);
    }

    /// <summary>
    /// The implicit bool on GameObject is false for null or destroyed objects, and
    /// activeInHierarchy also needs every parent to be active.
    /// </summary>
    public static bool IsActive(GameObject _gameObject)
    {
        return _gameObject && _gameObject.activeInHierarchy;
    }

    public static void SetActiveSelf(GameObject _gameObject, bool _active)
    {
        _gameObject.SetActive(_active);
    }

}
