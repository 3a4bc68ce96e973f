/*
 * Hands out a new ComponentDiagnose, each with its own download table, behind the interface.
 */
namespace ComponentsDiagnoser
{
    public class ComponentFactory
    {
        public static IComponentsDiagnose GetComponentsDiagnose()
        {
            return new ComponentDiagnose();
        }
    }
}
