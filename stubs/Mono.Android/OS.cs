// Stand-in for Android.OS.Bundle (Mono.Android): the saved state handed to OnCreate (none on a fresh start).
namespace Android.OS
{
    public class Bundle
    {
    }
}
