/*
 * Each member's number is its character code, not a small index.
 */
using System;

namespace EVBERO.Utilities;

[Serializable]
public enum DataType {
    String= 's',
    Int = 'i',
    Dec = 'n',
    Bool = 'b',
    Date = 'd',
    Time = 't',
    DateTime = ':',
    GUID = 'u'
}
