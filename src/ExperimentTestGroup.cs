public static class ExperimentTestGroup
{
}
