<?xml version="1.0" encoding="utf-8"?>
<!-- Büyük defter (ledger): the lines grouped by account, with each account's debit and credit totals. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:include href="edefter-ortak.xslt"/>
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:key name="account" match="*[local-name()='entryDetail']" use="*[local-name()='account']/*[local-name()='accountMainID']"/>
  <xsl:template match="/">
    <html>
      <xsl:call-template name="head"><xsl:with-param name="title">Büyük Defter (Kebir)</xsl:with-param></xsl:call-template>
      <body>
        <xsl:call-template name="header"><xsl:with-param name="title">Büyük Defter (Kebir)</xsl:with-param></xsl:call-template>
        <xsl:for-each select="//*[local-name()='entryDetail'][generate-id() = generate-id(key('account', *[local-name()='account']/*[local-name()='accountMainID'])[1])]">
          <xsl:variable name="lines" select="key('account', *[local-name()='account']/*[local-name()='accountMainID'])"/>
          <h2><xsl:value-of select="*[local-name()='account']/*[local-name()='accountMainID']"/> - <xsl:value-of select="*[local-name()='account']/*[local-name()='accountMainDescription']"/></h2>
          <table>
            <xsl:call-template name="line-head"/>
            <xsl:for-each select="$lines">
              <xsl:call-template name="line"/>
            </xsl:for-each>
            <tr>
              <th colspan="4">Toplam</th>
              <td class="tutar"><xsl:value-of select="format-number(sum($lines[*[local-name()='debitCreditCode']='D']/*[local-name()='amount']), '0.00')"/></td>
              <td class="tutar"><xsl:value-of select="format-number(sum($lines[*[local-name()='debitCreditCode']='C']/*[local-name()='amount']), '0.00')"/></td>
              <td/>
            </tr>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
