/*
 * Two plain classes holding two or three independent boolean flags.
 */
namespace CaltaLix.Models.Field
{
    public class Choise2
    {
        public bool Ch1;
        public bool Ch2;
    }

    public class Choice3
    {
        public bool Ch1;
        public bool Ch2;
        public bool Ch3;
    }
}
