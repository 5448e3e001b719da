using System;

namespace bounty1
{
    /// <summary>
    /// One tile visited by the path search; next links toward the start of the search, and cost
    /// starts at int.MaxValue so the first visit always records a parent.
    /// </summary>
    public class BreadCrumb : IComparable<BreadCrumb>
    {
        public int posX;
        public int posY;
        public int cost = int.MaxValue;
        public BreadCrumb next;
        public bool onOpenList;
        public bool onClosedList;

        public BreadCrumb(int x, int y)
        {
            posX = x;
            posY = y;
        }

        public int CompareTo(BreadCrumb other)
        {
            return cost.CompareTo(other.cost);
        }
    }
}
