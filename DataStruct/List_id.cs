/*
 * Pairs a display name with a string id, plus an optional object; all three are read-only after
 * construction.
 */
namespace DataStruct
{
    public class List_id
    {
        private string Name;
        private string id;
        private object Obj;

        public string s_NAME
        {
            get { return Name; }
        }

        public string i_ID
        {
            get { return id; }
        }

        public object ObjMask
        {
            get { return Obj; }
        }

        /// <summary>
        /// Leaves the name, id and object all null.
        /// </summary>
        public List_id()
        {
        }

        public List_id(string _Name, string _id)
        {
            Name = _Name;
            id = _id;
            Obj = null;
        }
        /// <summary>
        /// Stores Mask, which is read back through ObjMask.
        /// </summary>
        public List_id(string _Name, string _id, object Mask)
        {
            Name = _Name;
            id = _id;
            Obj = Mask;
        }

    }
}
