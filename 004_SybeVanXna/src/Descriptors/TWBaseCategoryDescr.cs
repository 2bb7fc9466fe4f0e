/*
 * Makes a descriptor tagged with the class name "category" and named after the given category.
 */
namespace SybeVan.Xna.Descriptors
{
    public class TWBaseCategoryDescr : TWBaseDescriptor
    {
        public TWBaseCategoryDescr(string p_CategoryName)
        {
            ClassName = "category";
            Name = p_CategoryName;
        }
    }
}
