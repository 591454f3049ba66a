/*
 * One note: the second it appears and its string index.
 */
namespace Evvezo.Data
{
    public class NoteData
    {
        public float timeAppear;
        public float duration;
        public int nodeID;
        public int stringIndex;
    }
}
