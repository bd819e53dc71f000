/*
 * Plain data holder pairing a numeric id and string code with a duration; each entry starts
 * unpaused.
 */
namespace ExampleScript
{
    public class TimerEntry
    {
        public TimerEntry(int i, string c, int d)
        {
            id = i;
            code = c;
            dur = d;
        }
        public string code;
        public int dur;
        public int id;
        public bool paused = false;
    }
}
