namespace P.UI
{
    /// <summary>
    /// Grid cell coordinate compared by row and column.
    /// </summary>
    public struct RowColumnPair
    {
        public int mRow;
        public int mColumn;

        public RowColumnPair(int row, int column)
        {
            mRow = row;
            mColumn = column;
        }

        public bool Equals(RowColumnPair other)
        {
            return mRow == other.mRow && mColumn == other.mColumn;
        }

        public static bool operator ==(RowColumnPair a, RowColumnPair b)
        {
            return a.mRow == b.mRow && a.mColumn == b.mColumn;
        }

        public static bool operator !=(RowColumnPair a, RowColumnPair b)
        {
            return !(a.mRow == b.mRow && a.mColumn == b.mColumn);
        }

        public override int GetHashCode()
        {
            // Every value hashes to zero, so equality stays consistent, but every key collides in
            // hashed collections.
            return 0;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is RowColumnPair && Equals((RowColumnPair)obj);
        }
    }
}
