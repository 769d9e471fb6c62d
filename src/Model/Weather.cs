/*
 * Declares an empty Weather class with no members.
 */
namespace AlsaNex.Model
{
    public class Weather
    {

    }
}
