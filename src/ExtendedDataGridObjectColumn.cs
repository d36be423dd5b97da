using System;

using System.Collections.Generic;

using System.ComponentModel;


using System.Windows.Forms;





namespace Lanreria.ExtendedDataGrid

{
    /// <summary>
    /// Read-only column whose cell shows the result of running CodeToEvaluate against the bound
    /// value or against the whole row object, as EvaluateItem selects.
    /// </summary>
    public class ExtendedDataGridObjectColumn :  DataGridTextBoxColumn

    {

        string _expression;

            

        private EvaluateItemType _evaluateItem;

        private CodeLanguage _expressionLanguage;





        [DefaultValue(CodeLanguage.CSharp)]
        public CodeLanguage ExpressionLanguage

        {



            get { return _expressionLanguage; }

            set { _expressionLanguage = value; }

        }



        [DefaultValue(EvaluateItemType.MemberItem)]
        public EvaluateItemType EvaluateItem

        {





            get { return _evaluateItem; }

            set { _evaluateItem = value; }



        }

        /// <summary>
        /// Always reports read-only: the setter ignores the value given and forces the base flag to
        /// true.
        /// </summary>
        public override bool ReadOnly

        {
            get { return true; }
            set { base.ReadOnly = true; }
        }

        public string CodeToEvaluate

        {

        

            get { return _expression; }

            set { _expression = value; }



        }

        protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)

        {

            // Get us a place to put the returning value

            object targetItem = null;



            // Based on the indicated EvaluateItem,

            // get the proper starting item

            switch (EvaluateItem)

            {

                case (EvaluateItemType.MemberItem):



                    targetItem = base.GetColumnValueAtRow(source, rowNum);

                    break;





                // Whole Row

                case (EvaluateItemType.RowItem):

                    

                    // RowItem passes the list item at rowNum rather than the bound member, so the
                    // expression can read every field of the row.
                    targetItem = source.List[rowNum];

                    break;



            }



            // If targetItem not null and not an empty equivanent

            if (targetItem != null && targetItem != DBNull.Value)

            {

                // Return the results of the evaluated code

    

                return ExpressionEngine.Evaluate(CodeToEvaluate, targetItem, ExpressionLanguage);

            }



            // Return nothing, can't evaluate on it

            return null;



        }

    }

}
