using System.Collections.Generic;
using LorleTec.Core.Math;
using Xunit;

namespace BusinessMobile.Tests
{
    public class FunctionTests
    {
        static Function Evaluate(string formula, double qta)
        {
            Function f = new Function();
            f.Parse(formula);
            f.Infix2Postfix();
            // As ArticoliUm does: the variable is set in the list, which is given back.
            List<Symbol> variables = f.Variables;
            for (int i = 0; i < variables.Count; i++)
            {
                Symbol s = variables[i];
                s.m_value = qta;
                variables[i] = s;
            }
            f.Variables = variables;
            f.EvaluatePostfix();
            return f;
        }

        [Fact]
        public void PrecedenceAndVariables()
        {
            // 3*12 + 2^3/2 - (3 >= 3) = 36 + 4 - 1
            Function f = Evaluate("QTA * 12 + 2 ^ 3 / (1 + 1) - (qta >= 3)", 3);
            Assert.False(f.Error, f.ErrorDescription);
            Assert.Single(f.Variables);
            Assert.Equal(39, f.ResultAsDouble);
        }

        [Fact]
        public void InvalidFormulaReportsItsError()
        {
            Function f = Evaluate("QTA * (12 +", 3);
            Assert.True(f.Error);
            Assert.NotEqual("", f.ErrorDescription);
        }
    }
}
