using UnityEngine;

public class Utils {
    /// <summary>
    /// 数学関数簡易ラッパ
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// 指定した時間、加速度、初期値から放物線上の位置を得る
        /// </summary>
        /// <param name="time">時間（0.0f〜1.0f）</param>
        /// <param name="start">初期値</param>
        /// <param name="end">終値</param>
        public static float LerpParabola(float time, float start, float end)
        {
            // Eases into end. With start 0 and end 4, time 0.5 gives 3 and time 1 gives 4.
            return (start - end) * (time - 1) * (time - 1) + end;
        }
        /// <summary>
        /// 指定した時間、加速度、初期値から直線上の位置を得る
        /// </summary>
        /// <param name="time">時間（0.0f〜1.0f）</param>
        /// <param name="start">初期値</param>
        /// <param name="end">終値</param>
        public static float Lerp(float time, float start, float end)
        {
            // Not clamped, so time outside 0 to 1 extrapolates. With start 2 and end 4, time 1.5
            // gives 5.
            return (end - start) * time + start;
        }

    }

}
