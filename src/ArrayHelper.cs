using System;

public static class ArrayHelper
{
    public delegate bool SelectHandler<T>(T item);

    /// <summary>
    /// The first element that handler accepts, or default when none does.
    /// </summary>
    public static T SelectOne<T>(this T[] array, SelectHandler<T> handler)
    {
        foreach (T item in array)
        {
            if (handler(item))
            {
                return item;
            }
        }
        return default(T);
    }

    /// <summary>
    /// Sorts in place so that isBefore(a, b) holds for each earlier a and later b; stable.
    /// </summary>
    public static void Sort<T>(T[] array, Func<T, T, bool> isBefore)
    {
        for (int i = 1; i < array.Length; i++)
        {
            T item = array[i];
            int j = i - 1;
            while (j >= 0 && isBefore(item, array[j]))
            {
                array[j + 1] = array[j];
                j--;
            }
            array[j + 1] = item;
        }
    }
}
