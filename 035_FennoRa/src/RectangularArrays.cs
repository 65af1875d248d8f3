/// <summary>
/// Jagged arrays of a given shape, for code ported from languages with rectangular arrays.
/// </summary>
internal static class RectangularArrays
{
    internal static int[][] ReturnRectangularIntArray(int size1, int size2)
    {
        var array = new int[size1][];
        for (int i = 0; i < size1; i++)
        {
            array[i] = new int[size2];
        }
        return array;
    }
}
