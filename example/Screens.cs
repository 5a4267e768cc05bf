namespace Example
{
    public static class Screens
    {
        public static string Describe()
        {
            return "";
        }
    }
}
