/*
 * Lists the two code languages and the two kinds of evaluated item.
 */
namespace Lanreria.ExtendedDataGrid

{
    public enum CodeLanguage {CSharp, VBNet}

    public enum EvaluateItemType {MemberItem,RowItem};

}
